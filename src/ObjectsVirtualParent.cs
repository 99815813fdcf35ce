/*
 * Makes a consecutive run of another object's children act as this object's children, switching
 * them on and off along with this component.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectsVirtualParent : MonoBehaviour {

	public GameObject realParent;
	public int startIndex;
	public int count;

	public GameObject[] virtualChildren;


	void OnEnable(){

		// An empty array is filled once from the real parent; for example, startIndex 3 and count
		// 2 pick children 3 and 4.
		if (virtualChildren.Length == 0){

			List<GameObject> tempList = new List<GameObject>();

			for (int index = startIndex; index < startIndex+count ;index++){
				tempList.Add(realParent.transform.GetChild(index).gameObject);

			}

			virtualChildren = tempList.ToArray();
		}


		foreach (var child in virtualChildren)
		{
			child.SetActive(true);
		}

	}

	void OnDisable(){
		
		foreach (var child in virtualChildren)
		{
			child.SetActive(false);
		}

	}


	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
