/*
 * Forwards pre-payment master writes to tsbPrePayRepository. Only NewData opens a TransactionScope
 * of its own. EditData and DeleteDataByKeys call the repository directly, outside any scope they
 * create.
 */
using System.Collections.Generic;
using System.Transactions;
using tsbPrePayT.Domain.DTOs;
using tsbPrePayT.Interface.Service;
using tsbPrePayT.Repository;

namespace tsbPrePayT.Service
{
    public class tsbPrePayService : ItsbPrePayService
    {
        private readonly tsbPrePayRepository _tsbPrePayRepository;

        public tsbPrePayService(tsbPrePayRepository pRepository)
        {
            _tsbPrePayRepository = pRepository;
        }

        public int NewData(IList<tsbPrePayDTO> pDataModels)
        {
            using (var scope = new TransactionScope())
            {
                // A null list inserts nothing and returns 0.
                int resultCount = pDataModels == null ? 0 : _tsbPrePayRepository.InsertData(pDataModels);
                scope.Complete();
                return resultCount;
            }
        }

        /// <summary>以原鍵值找出預撥主檔，改成傳入的資料(鍵值可一併變更)</summary>
        public int EditData(IList<tsbPrePayDTO> pDataModels, int ptsbApplyNoOld, int ptsbYearOld, int ptsbDecideNoOld, int ptsbPrePayNoOld, int ptsbPrePayYearOld)
        {
            // This object supplies the @...Old parameters of UpdateSQL, so its property names must
            // stay equal to them. The new values, keys included, must come from the DTOs.
            return _tsbPrePayRepository.UpdateData(pDataModels, new
            {
                tsbApplyNoOld = ptsbApplyNoOld, tsbYearOld = ptsbYearOld, tsbDecideNoOld = ptsbDecideNoOld,
                tsbPrePayNoOld = ptsbPrePayNoOld, tsbPrePayYearOld = ptsbPrePayYearOld
            });
        }

        public int DeleteDataByKeys(int ptsbApplyNo, int ptsbYear, int ptsbDecideNo, int ptsbPrePayNo, int ptsbPrePayYear)
        {
            // These names must match the @ parameters of DeleteSQL. Only the master row is
            // deleted.
            return _tsbPrePayRepository.DeleteData(new
            {
                tsbApplyNo = ptsbApplyNo, tsbYear = ptsbYear, tsbDecideNo = ptsbDecideNo,
                tsbPrePayNo = ptsbPrePayNo, tsbPrePayYear = ptsbPrePayYear
            });
        }
    }
}
