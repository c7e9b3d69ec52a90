/*
 * Gives CodeTableRepository the query for codAccKindName and the string "accKind" as its third
 * constructor argument. The service reads rows through the base class's SelectAnyData.
 */
using Core.Repository;
using codAccKindNameT.Domain.DTOs;

namespace codAccKindNameT.Repository
{
    public class codAccKindNameRepository : CodeTableRepository<codAccKindNameDTO>
    {
        public codAccKindNameRepository(string pConnectionString, string pProviderName)
            : base(pConnectionString, pProviderName, "accKind") { }

        protected override string SelectSQL()
        {
            return @"
SELECT accKind, accKindName
    FROM codAccKindName";
        }
    }
}
