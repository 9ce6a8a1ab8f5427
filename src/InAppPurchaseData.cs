/*
 * Stores purchasable items in a dictionary keyed by Identifier. Each item holds a store key and an
 * amount from AddItem, and gets its display name and price later through SetDataByKey. Lookups by
 * Identifier are direct dictionary hits, while lookups by store key scan every entry. Failed
 * lookups and duplicate adds log a warning instead of throwing.
 */
using System.Collections.Generic;
using UnityEngine;

public class InAppPurchaseData {
	
	/// <summary>
	/// Two identifiers are equal exactly when their underlying values match, and each hashes to
	/// that value, so kRemoveAds hashes to 6.
	/// </summary>
	public class IdentifierComparer : IEqualityComparer<Identifier>
	{
		public IdentifierComparer()
		{
		
		}
		
		public bool Equals(Identifier x, Identifier y)
		{
			return x == y;
		}
		
		public int GetHashCode(Identifier x)
		{
			return (int)x;
		}
	}
	
	public class ItemData {
		/// <summary>
		/// Name and price start as empty strings, not null, until SetData runs.
		/// </summary>
		public ItemData (string _key, int _amount) {
			key = _key;
			amount = _amount;
			name = string.Empty;
			price = string.Empty;
		}
		
		public string	key		{ get; private set; }
		public string 	name 	{ get; private set; }
		public string 	price 	{ get; private set; }
		public int		amount	{ get; private set; }
		
		public void SetData(string _name, string _price) {
			name = _name;
			price = _price;
		}
	}
	
	private Dictionary<Identifier, ItemData> mData;
	
	public InAppPurchaseData() {
		mData = new Dictionary<Identifier, ItemData>(new IdentifierComparer());
	}
	
	public enum Identifier {
		kNone = 0,
		
		// IAP Gem Packages
		kGemPackage01 = 1,
		kGemPackage02 = 2,
		kGemPackage03 = 3,
		kGemPackage04 = 4,
		kGemPackage05 = 5,
		
		// IAP Remove Ads Package
		kRemoveAds = 6,
		
		// Restore In-App Purchases
		kRestoreTransactions = 7,
		
		// Limited IAP for first 24h on Booster offer
		kGemPackagePromo = 8
	};
	
	public void AddItem(Identifier identifier, string key, int amount) {
		// A second AddItem with the same identifier is ignored with a warning, so the first key
		// and amount stay in place.
		if (mData.ContainsKey(identifier)) {
			UnityEngine.Debug.LogWarning("Trying to create InAppPurchase item with an identifier, that already exists: " + identifier);
			return;
		}
		
		mData.Add(identifier, new ItemData(key, amount));
	}
	
	public void SetDataByKey(string key, string name, string price) {
		// Scans linearly by store key and updates only the first match found; each stored key must
		// be non-null, since Equals is called on it.
		foreach(KeyValuePair<Identifier, ItemData> item in mData) {
			if (item.Value.key.Equals(key)) {
				item.Value.SetData(name, price);
				return;
			}
		}
		
		Debug.LogWarning("Couldn't find an item with the given key: " + key);
	}
	
	public ItemData GetData(Identifier identifier) {
		
		if (mData.ContainsKey(identifier)) {
			return mData[identifier];
		}
		
		Debug.LogWarning("Data for identifier \"" + identifier + "\" could not be found!");
		// Callers get null for an unknown identifier and must check for it before use.
		return null;
	}
	
	public ItemData GetDataByKey(string key) {
		// Same scan as SetDataByKey, so with repeated store keys only the first match found is
		// returned.
		foreach(KeyValuePair<Identifier, ItemData> item in mData) {
			if (item.Value.key.Equals(key)) {
				return item.Value;
			}
		}
		
		Debug.LogWarning("Couldn't find an item with the given key: " + key);
		return null;
	}
}
