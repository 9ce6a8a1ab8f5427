/*
 * Hides DekoGrass objects near this object when it starts and shows them again when it is
 * destroyed. It finds them through a physics overlap sphere.
 */
using UnityEngine;

public class HandleDekoGrass : MonoBehaviour 
{
	/// <summary>
	/// Radius of the overlap sphere in world units. It is also drawn as a gizmo when the object is
	/// selected.
	/// </summary>
	public float range = 1f;

	void Start () 
    {
		HandleGrassInRange (false);	
	}
	
	void OnDestroy () 
    {
		HandleGrassInRange (true);		
	}

	void HandleGrassInRange(bool enable)
	{
		// Only objects with colliders inside the sphere are returned. GetComponent checks only the
		// collider's own GameObject, so the DekoGrass component must sit beside the collider.
		Collider[] cols = Physics.OverlapSphere (transform.position, range);
		
		foreach (Collider col in cols) 
        {
			var d = col.GetComponent<DekoGrass>();
			if(d!= null)
			{
				if(enable)
					d.Show();
				else
					d.Hide();
			}
		}
	}

    private void OnDrawGizmosSelected()
    {
        // Draws the range in the Scene view, only while this object is selected.
        Helper.DrawCircle(range, transform.position, 16);
    }
}
