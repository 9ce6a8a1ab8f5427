/*
 * Holds a list of input modules, with methods to add, remove, read and sort them.
 */
using UnityEngine;
using System.Collections.Generic;

public interface IInputModuleDispatcher
{
    void AddInputModule(IInputModule module);
    void RemoveInputModule(IInputModule module);

    List<IInputModule> GetModules();
    void SortModules();
}
