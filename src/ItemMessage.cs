using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// to miunimze overhead and spamming you can use this class to bunle the icons of the items, that get displayed
/// </summary>
public class ItemMessage : IMessageType {
    /// <summary>
    /// Icons set by MessageSystem.ShowMessage with a list of icons.
    /// </summary>
    public List<GameObject> mIcons;
}
