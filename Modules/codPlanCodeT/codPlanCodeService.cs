/*
 * Implements IcodPlanCodeService over the injected repository. SelectAllData calls SelectAnyData
 * with three empty strings and returns every row unchanged, including non-final levels.
 */
using System.Collections.Generic;
using codPlanCodeT.Domain.DTOs;
using codPlanCodeT.Interface.Service;
using codPlanCodeT.Repository;

namespace codPlanCodeT.Service
{
    public class codPlanCodeService : IcodPlanCodeService
    {
        private readonly codPlanCodeRepository _codPlanCodeRepository;

        public codPlanCodeService(codPlanCodeRepository pRepository)
        {
            _codPlanCodeRepository = pRepository;
        }

        public IEnumerable<codPlanCodeDTO> SelectAllData()
        {
            return _codPlanCodeRepository.SelectAnyData("", "", "");
        }
    }
}
