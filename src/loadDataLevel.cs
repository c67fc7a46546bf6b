using UnityEngine;



// TODO(issue 5): behaviour.
public class loadDataLevel : MonoBehaviour {

	public static loadDataLevel instan;

	public void writeJson() { }
}
