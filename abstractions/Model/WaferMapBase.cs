/*
 * Holds a wafer map as a settable list of dies of any IDieData type; the list starts empty.
 */
using System.Collections.Generic;
using Mapping.Abstractions.Interfaces;

namespace Mapping.Abstractions.Model
{
    /// <summary>
    /// 晶圆图，持有其所有 die
    /// </summary>
    public class WaferMapBase<TDieData> where TDieData : IDieData
    {
        public List<TDieData> Dies { get; set; } = new List<TDieData>();
    }
}
