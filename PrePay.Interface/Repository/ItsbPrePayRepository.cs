/*
 * Declares insert and free-form select for tsbPrePay entities of PrePay.Domain, a type separate
 * from tsbPrePayDTO.
 */
using System.Collections.Generic;
using PrePay.Domain;

namespace PrePay.Interface.Repository
{
    public interface ItsbPrePayRepository
    {
        int InsertData(IList<tsbPrePay> pModels);
        IEnumerable<tsbPrePay> SelectAnyData(string pSELECT, string pWHERE, string pORDER);
    }
}
