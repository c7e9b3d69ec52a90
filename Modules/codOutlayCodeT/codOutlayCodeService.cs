/*
 * Implements IcodOutlayCodeService over the injected repository. SelectAllData calls SelectAnyData
 * with three empty strings, so rows from all versions and levels come back unfiltered.
 */
using System.Collections.Generic;
using codOutlayCodeT.Domain.DTOs;
using codOutlayCodeT.Interface.Service;
using codOutlayCodeT.Repository;

namespace codOutlayCodeT.Service
{
    public class codOutlayCodeService : IcodOutlayCodeService
    {
        private readonly codOutlayCodeRepository _codOutlayCodeRepository;

        public codOutlayCodeService(codOutlayCodeRepository pRepository)
        {
            _codOutlayCodeRepository = pRepository;
        }

        public IEnumerable<codOutlayCodeDTO> SelectAllData()
        {
            return _codOutlayCodeRepository.SelectAnyData("", "", "");
        }
    }
}
