/*
 * Wraps tsbPrePayDtlRepository writes in a TransactionScope, so each call's work commits only when
 * Complete is reached. NewData inserts a batch. EditData deletes one line by its seven keys and
 * inserts the given rows in the same scope.
 */
using System.Collections.Generic;
using System.Transactions;
using tsbPrePayDtlT.Domain.DTOs;
using tsbPrePayDtlT.Interface.Service;
using tsbPrePayDtlT.Repository;

namespace tsbPrePayDtlT.Service
{
    public class tsbPrePayDtlService : ItsbPrePayDtlService
    {
        private readonly tsbPrePayDtlRepository _tsbPrePayDtlRepository;

        public tsbPrePayDtlService(tsbPrePayDtlRepository pRepository)
        {
            _tsbPrePayDtlRepository = pRepository;
        }

        public int NewData(IList<tsbPrePayDtlDTO> pDataModels)
        {
            using (var scope = new TransactionScope())
            {
                // A null list inserts nothing, returns 0 and still completes the scope.
                int resultCount = pDataModels == null ? 0 : _tsbPrePayDtlRepository.InsertData(pDataModels);
                scope.Complete();
                return resultCount;
            }
        }

        /// <summary>
        /// 改寫一筆明細：刪除鍵值所指的明細(若還在)，再寫入傳入的資料。
        /// 修改頁先以 Del_tsbPrePayDtl 刪掉整筆預撥的明細，再逐筆以此寫回。
        /// </summary>
        public int EditData(IList<tsbPrePayDtlDTO> pDataModels, int ptsbYear, int ptsbPrePayYear, int ptsbApplyNo, int ptsbApplySeq, int ptsbDecideSeq, int ptsbPrePayNo, int ptsbDecideNo)
        {
            // If InsertData throws, Complete is skipped, and disposing the scope rolls back the
            // enlisted delete, so the old line is not lost.
            using (var scope = new TransactionScope())
            {
                // These property names must equal the @ parameters of DeleteSQL. The method's own
                // parameters run year, pre-pay year, apply no., apply seq., decide seq., pre-pay
                // no., decide no., which is not the key order, so callers must pass them by that
                // position.
                _tsbPrePayDtlRepository.DeleteData(new
                {
                    tsbYear = ptsbYear, tsbApplyNo = ptsbApplyNo, tsbDecideNo = ptsbDecideNo, tsbPrePayYear = ptsbPrePayYear,
                    tsbPrePayNo = ptsbPrePayNo, tsbApplySeq = ptsbApplySeq, tsbDecideSeq = ptsbDecideSeq
                });
                int resultCount = _tsbPrePayDtlRepository.InsertData(pDataModels);
                scope.Complete();
                return resultCount;
            }
        }
    }
}
