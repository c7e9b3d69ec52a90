/*
 * Contract for reading the whole budget-origin code table as DTOs.
 */
using System.Collections.Generic;
using codBgtOriginT.Domain.DTOs;

namespace codBgtOriginT.Interface.Service
{
    public interface IcodBgtOriginService
    {
        IEnumerable<codBgtOriginDTO> SelectAllData();
    }
}
