/*
 * Contract for reading the whole business-kind code table as DTOs.
 */
using System.Collections.Generic;
using codBizNameT.Domain.DTOs;

namespace codBizNameT.Interface.Service
{
    public interface IcodBizNameService
    {
        IEnumerable<codBizNameDTO> SelectAllData();
    }
}
