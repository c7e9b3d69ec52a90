/*
 * Declares insert, update by old keys and delete by keys for pre-payment master rows. The key
 * parameters run apply no., year, decide no., pre-pay no., pre-pay year.
 */
using System.Collections.Generic;
using tsbPrePayT.Domain.DTOs;

namespace tsbPrePayT.Interface.Service
{
    public interface ItsbPrePayService
    {
        int NewData(IList<tsbPrePayDTO> pDataModels);
        int EditData(IList<tsbPrePayDTO> pDataModels, int ptsbApplyNoOld, int ptsbYearOld, int ptsbDecideNoOld, int ptsbPrePayNoOld, int ptsbPrePayYearOld);
        int DeleteDataByKeys(int ptsbApplyNo, int ptsbYear, int ptsbDecideNo, int ptsbPrePayNo, int ptsbPrePayYear);
    }
}
