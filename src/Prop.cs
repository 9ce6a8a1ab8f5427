/*
 * Item subclass adding no members, registered under an Add Component menu path.
 */
using UnityEngine;

[AddComponentMenu( "CloudsAndSheep/Items/Prop" )]
public class Prop : Item {}
