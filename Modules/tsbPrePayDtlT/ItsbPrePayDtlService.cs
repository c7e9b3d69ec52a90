/*
 * Declares the two write operations on pre-payment detail lines: inserting a batch, and rewriting
 * a line named by seven key values.
 */
using System.Collections.Generic;
using tsbPrePayDtlT.Domain.DTOs;

namespace tsbPrePayDtlT.Interface.Service
{
    public interface ItsbPrePayDtlService
    {
        int NewData(IList<tsbPrePayDtlDTO> pDataModels);
        int EditData(IList<tsbPrePayDtlDTO> pDataModels, int ptsbYear, int ptsbPrePayYear, int ptsbApplyNo, int ptsbApplySeq, int ptsbDecideSeq, int ptsbPrePayNo, int ptsbDecideNo);
    }
}
