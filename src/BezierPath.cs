/*
 * Holds ordered node transforms, giving their world positions by index, the node count and a
 * reversed copy of the list.
 */
using UnityEngine;

public class BezierPath : MonoBehaviour {
	public Transform[] nodes;

	public Vector3 this[int index] {
		get {
			return nodes[index].position;
		}
	}

	public int count {
		get {
			return nodes.Length;
		}
	}

	public Transform[] reverseNodes {
		get {
			Transform[] reversed = new Transform[nodes.Length];
			for(int i = 0; i < nodes.Length; i++)
				reversed[i] = nodes[nodes.Length - 1 - i];
			return reversed;
		}
	}


	void Reset() {//В редакторе при добавлении компонента записывает все дочерние позиции
		nodes = new Transform[this.transform.childCount];
		// Fills from the current children in order, so node i is child i.
		for(int i = nodes.Length -1; i >= 0; i--)
			nodes[i] = this.transform.GetChild(i);
	}
}
