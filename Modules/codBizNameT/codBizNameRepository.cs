/*
 * Gives CodeTableRepository the query for codBizName and the two-column string "codCodeVer,
 * BizCode" as its third constructor argument. Rows are read through the base class's
 * SelectAnyData.
 */
using Core.Repository;
using codBizNameT.Domain.DTOs;

namespace codBizNameT.Repository
{
    public class codBizNameRepository : CodeTableRepository<codBizNameDTO>
    {
        public codBizNameRepository(string pConnectionString, string pProviderName)
            : base(pConnectionString, pProviderName, "codCodeVer, BizCode") { }

        protected override string SelectSQL()
        {
            return @"
SELECT codCodeVer, BizCode, BizName
    FROM codBizName";
        }
    }
}
