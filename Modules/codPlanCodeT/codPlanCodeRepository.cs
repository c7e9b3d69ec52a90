/*
 * Gives CodeTableRepository the query for codPlanCode, covering all five DTO columns, and the
 * string "codCodeVer, plnPlanCode" as its third constructor argument. Rows are read through
 * SelectAnyData.
 */
using Core.Repository;
using codPlanCodeT.Domain.DTOs;

namespace codPlanCodeT.Repository
{
    public class codPlanCodeRepository : CodeTableRepository<codPlanCodeDTO>
    {
        public codPlanCodeRepository(string pConnectionString, string pProviderName)
            : base(pConnectionString, pProviderName, "codCodeVer, plnPlanCode") { }

        protected override string SelectSQL()
        {
            return @"
SELECT codCodeVer, plnPlanCode, plnPlanName, plnLevel, plnLevelEnd
    FROM codPlanCode";
        }
    }
}
