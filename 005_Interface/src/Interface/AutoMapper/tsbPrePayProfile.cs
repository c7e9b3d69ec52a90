using AutoMapper;
using PrePay.Domain.DTOs;
using PrePay.Domain;

namespace PrePay.Interface.AutoMapperProfile
{
    public class tsbPrePayProfile : Profile
    {
        protected override void Configure()
        {
            Mapper.CreateMap<tsbPrePay, tsbPrePayDTO>();

            Mapper.CreateMap<tsbPrePayDTO, tsbPrePay>();
        }
    }
}
