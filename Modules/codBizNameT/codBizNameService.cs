/*
 * Implements IcodBizNameService over the injected repository. SelectAllData calls SelectAnyData
 * with three empty strings, so every version's rows come back as the repository returns them.
 */
using System.Collections.Generic;
using codBizNameT.Domain.DTOs;
using codBizNameT.Interface.Service;
using codBizNameT.Repository;

namespace codBizNameT.Service
{
    public class codBizNameService : IcodBizNameService
    {
        private readonly codBizNameRepository _codBizNameRepository;

        public codBizNameService(codBizNameRepository pRepository)
        {
            _codBizNameRepository = pRepository;
        }

        public IEnumerable<codBizNameDTO> SelectAllData()
        {
            return _codBizNameRepository.SelectAnyData("", "", "");
        }
    }
}
