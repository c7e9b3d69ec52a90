/*
 * Contract for reading the whole department code table as DTOs.
 */
using System.Collections.Generic;
using codDepartNameT.Domain.DTOs;

namespace codDepartNameT.Interface.Service
{
    public interface IcodDepartNameService
    {
        IEnumerable<codDepartNameDTO> SelectAllData();
    }
}
