/*
 * Contract for reading the whole outlay-code table as DTOs.
 */
using System.Collections.Generic;
using codOutlayCodeT.Domain.DTOs;

namespace codOutlayCodeT.Interface.Service
{
    public interface IcodOutlayCodeService
    {
        IEnumerable<codOutlayCodeDTO> SelectAllData();
    }
}
