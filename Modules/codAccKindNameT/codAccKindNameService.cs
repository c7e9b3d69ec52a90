/*
 * Implements IcodAccKindNameService over the repository injected through the constructor.
 * SelectAllData passes three empty strings to SelectAnyData and returns its sequence unchanged,
 * adding no filtering of its own.
 */
using System.Collections.Generic;
using codAccKindNameT.Domain.DTOs;
using codAccKindNameT.Interface.Service;
using codAccKindNameT.Repository;

namespace codAccKindNameT.Service
{
    public class codAccKindNameService : IcodAccKindNameService
    {
        private readonly codAccKindNameRepository _codAccKindNameRepository;

        public codAccKindNameService(codAccKindNameRepository pRepository)
        {
            _codAccKindNameRepository = pRepository;
        }

        public IEnumerable<codAccKindNameDTO> SelectAllData()
        {
            return _codAccKindNameRepository.SelectAnyData("", "", "");
        }
    }
}
