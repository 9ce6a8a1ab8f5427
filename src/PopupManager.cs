/*
 * Counts open popups. Each PopupClosed must follow a matching PopupOpened; closing with none open
 * throws InvalidOperationException.
 */
using UnityEngine;
using System;

public class PopupManager : MonoBehaviour {
	
	private int mOpenPopups;

	public PopupManager( )
	{
	}
	
	void Awake()
	{
		mOpenPopups = 0;
	}
	
	public void PopupOpened()
	{
		mOpenPopups += 1;
	}
	
	public void PopupClosed()
	{
		if(mOpenPopups <= 0)
			throw new InvalidOperationException();
		
		mOpenPopups -= 1;
	}
	
	public bool IsPopupOpen()
	{
		return (mOpenPopups > 0);
	}
}
