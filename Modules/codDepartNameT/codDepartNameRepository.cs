/*
 * Gives CodeTableRepository the query for codDepartName and the string "dptCode" as its third
 * constructor argument. Rows are read through the base class's SelectAnyData.
 */
using Core.Repository;
using codDepartNameT.Domain.DTOs;

namespace codDepartNameT.Repository
{
    public class codDepartNameRepository : CodeTableRepository<codDepartNameDTO>
    {
        public codDepartNameRepository(string pConnectionString, string pProviderName)
            : base(pConnectionString, pProviderName, "dptCode") { }

        protected override string SelectSQL()
        {
            return @"
SELECT dptCode, dptName
    FROM codDepartName";
        }
    }
}
