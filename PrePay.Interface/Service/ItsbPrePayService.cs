/*
 * Declares a service contract for prepay records: deleting one by five integer keys, and returning
 * one searched, ordered page with an out total count.
 */
using PrePay.Domain.DTOs;
using PrePay.Domain;

namespace PrePay.Interface.Service
{
    public interface ItsbPrePayService
    {
        int DeleteDataByKeys(int ptsbApplyNo, int ptsbYear, int ptsbDecideNo, int ptsbPrePayNo, int ptsbPrePayYear);
        System.Collections.Generic.IEnumerable<tsbPrePayDTO> SelectDataWithSearchByPage(System.Collections.Generic.Dictionary<string, string> pSearchValue, string pORDER, int pPageIndex, int pPageSize, out int pTotalCount);
    }
}
