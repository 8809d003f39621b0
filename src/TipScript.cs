using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Hides this RawImage 2 seconds after it becomes enabled; isHiding stops a second timer from
/// starting meanwhile.
/// </summary>
public class TipScript : MonoBehaviour {
	private bool isHiding = false;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (this.GetComponent<RawImage> ().enabled && !isHiding) {
			isHiding = true;
			StartCoroutine ("delayFunction");
		}
	}

	IEnumerator delayFunction(){
		yield return new WaitForSeconds(2.0f);

		this.GetComponent<RawImage> ().enabled = false;
		isHiding = false;
	}
}
