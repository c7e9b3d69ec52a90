/*
 * Implements IcodBgtOriginService over the repository injected through the constructor.
 * SelectAllData passes three empty strings to SelectAnyData and returns the result unchanged, with
 * no filtering here.
 */
using System.Collections.Generic;
using codBgtOriginT.Domain.DTOs;
using codBgtOriginT.Interface.Service;
using codBgtOriginT.Repository;

namespace codBgtOriginT.Service
{
    public class codBgtOriginService : IcodBgtOriginService
    {
        private readonly codBgtOriginRepository _codBgtOriginRepository;

        public codBgtOriginService(codBgtOriginRepository pRepository)
        {
            _codBgtOriginRepository = pRepository;
        }

        public IEnumerable<codBgtOriginDTO> SelectAllData()
        {
            return _codBgtOriginRepository.SelectAnyData("", "", "");
        }
    }
}
