/*
 * Registers AutoMapper maps in both directions between tsbPrePay and tsbPrePayDTO, so either can
 * be converted into the other.
 */
using AutoMapper;
using PrePay.Domain;
using PrePay.Domain.DTOs;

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
