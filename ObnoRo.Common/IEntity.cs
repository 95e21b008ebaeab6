/*
 * Integer-keyed entity contract, which DocumentDraft implements with an auto-incremented primary
 * key.
 */
using System;

namespace ObnoRo.Common
{
    public interface IEntity
    {
        Int32 Id { get; set; }
    }
}
