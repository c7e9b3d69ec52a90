/*
 * Implements IcodDepartNameService over the repository injected through the constructor.
 * SelectAllData passes three empty strings to SelectAnyData and returns the result unchanged, with
 * no filtering.
 */
using System.Collections.Generic;
using codDepartNameT.Domain.DTOs;
using codDepartNameT.Interface.Service;
using codDepartNameT.Repository;

namespace codDepartNameT.Service
{
    public class codDepartNameService : IcodDepartNameService
    {
        private readonly codDepartNameRepository _codDepartNameRepository;

        public codDepartNameService(codDepartNameRepository pRepository)
        {
            _codDepartNameRepository = pRepository;
        }

        public IEnumerable<codDepartNameDTO> SelectAllData()
        {
            return _codDepartNameRepository.SelectAnyData("", "", "");
        }
    }
}
