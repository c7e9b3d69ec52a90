/*
 * Gives CodeTableRepository the query for codOutlayCode, selecting all four DTO columns, and the
 * string "codCodeVer, oulOutlayCode" as its third constructor argument. Rows are read through
 * SelectAnyData.
 */
using Core.Repository;
using codOutlayCodeT.Domain.DTOs;

namespace codOutlayCodeT.Repository
{
    public class codOutlayCodeRepository : CodeTableRepository<codOutlayCodeDTO>
    {
        public codOutlayCodeRepository(string pConnectionString, string pProviderName)
            : base(pConnectionString, pProviderName, "codCodeVer, oulOutlayCode") { }

        protected override string SelectSQL()
        {
            return @"
SELECT codCodeVer, oulOutlayCode, oulOutlayName, oulLevel
    FROM codOutlayCode";
        }
    }
}
