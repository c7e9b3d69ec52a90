/*
 * Gives CodeTableRepository the query for codBgtOrigin and the string "orgCode" as its third
 * constructor argument. The service reads rows through the base class's SelectAnyData.
 */
using Core.Repository;
using codBgtOriginT.Domain.DTOs;

namespace codBgtOriginT.Repository
{
    public class codBgtOriginRepository : CodeTableRepository<codBgtOriginDTO>
    {
        public codBgtOriginRepository(string pConnectionString, string pProviderName)
            : base(pConnectionString, pProviderName, "orgCode") { }

        protected override string SelectSQL()
        {
            return @"
SELECT orgCode, orgName
    FROM codBgtOrigin";
        }
    }
}
