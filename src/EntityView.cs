/*
 * Unity component on an entity's spawned model that links it back to its entity; Awake caches
 * Transform, and the bubble node, child-entity node and IEntityView list are each built on first
 * access and reused, so none should be read before Awake.
 */
using Pathfinding;
using UnityEngine;

[SelectionBase]
public class EntityView : MonoBehaviour, IEntityView
{
    [System.NonSerialized]
    public Mimenia.SDK.Entities.EntityBase Entity;

    [System.NonSerialized]
    public Transform Transform;

    [System.NonSerialized]
    Transform bubbleNode;

    public Transform BubbleNode
    {
        get { return bubbleNode != null ? bubbleNode : (bubbleNode = Bubbles.GetBubbleNode(Transform)); }
    }

    [System.NonSerialized]
    Transform childNode;

    public Transform ChildNode
    {
        get
        {
            // Created once; if the model already has children, the node is moved under the first
            // child and keeps its world pose.
            if (childNode == null)
            {
                var child = new GameObject("childs");
                childNode = child.transform;
                childNode.SetParent(Transform, false);
                if (Transform.childCount > 0)
                {
                    childNode.SetParent(Transform.GetChild(0), true);
                }
            }
            return childNode;
        }
    }

    IEntityView[] viewInterfaces;
    public IEntityView[] ViewInterfaces
    {
        get { return viewInterfaces ?? (viewInterfaces = GetComponentsInChildren<IEntityView>()); }
    }
    
    protected virtual void Awake()
    {
        Transform = gameObject.transform;
    }

    protected virtual void Start()
    {
    }

    public virtual void Init(Mimenia.SDK.Entities.EntityBase _base, EntityData _data)
    {
    }
}
