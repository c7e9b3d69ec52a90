/*
 * Contract for reading the whole plan-code table as DTOs.
 */
using System.Collections.Generic;
using codPlanCodeT.Domain.DTOs;

namespace codPlanCodeT.Interface.Service
{
    public interface IcodPlanCodeService
    {
        IEnumerable<codPlanCodeDTO> SelectAllData();
    }
}
