/*
 * Contract for reading the whole account-kind code table as DTOs.
 */
using System.Collections.Generic;
using codAccKindNameT.Domain.DTOs;

namespace codAccKindNameT.Interface.Service
{
    public interface IcodAccKindNameService
    {
        IEnumerable<codAccKindNameDTO> SelectAllData();
    }
}
