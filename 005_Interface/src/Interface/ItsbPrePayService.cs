using PrePay.Domain.DTOs;
using PrePay.Domain;
using Core.Services;

namespace PrePay.Interface.Service
{
    public interface ItsbPrePayService
    {
        int DeleteDataByKeys(int ptsbApplyNo, int ptsbYear, int ptsbDecideNo, int ptsbPrePayNo, int ptsbPrePayYear);
    }
}
