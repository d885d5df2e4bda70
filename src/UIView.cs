/*
 * Base class for UI views that form a parent chain. Awake and OnDestroy forward to virtual
 * onCreate and onDestroy hooks for subclasses. The AddView overloads all lead to the GameObject
 * overload, which instantiates a prefab under this view and links it as a child. That link is what
 * makes the Root walk reach the top view.
 */
using UnityEngine;

public class UIView : MonoBehaviour
{
    private UIView parent;

    [SerializeField]
    private bool module;

    public UIView Parent
    {
        get { return parent; }
    }
    public UIView Root
    {
        // Walks up the parent links recursively; a view with no parent is its own root.
        get { return parent == null ? this : parent.Root; }
    }

    void Awake()
    {
        onCreate();
    }
    void OnDestroy()
    {
        onDestroy();
    }

    protected virtual void onCreate()
    {
    }
    protected virtual void onDestroy()
    {
    }

    public UIView AddView(string prefab) { return AddView(prefab, Vector3.zero, Vector3.one, Quaternion.identity); }
    public T AddView<T>(string prefab) where T : UIView { return AddView<T>(prefab, Vector3.zero, Vector3.one, Quaternion.identity); }
    public UIView AddView(GameObject prefab) { return AddView(prefab, Vector3.zero, Vector3.one, Quaternion.identity); }

    /// <summary>
    /// Returns null if the new instance has no T component.
    /// </summary>
    public T AddView<T>(string prefab, Vector3 position, Vector3 scale, Quaternion rotate) where T : UIView
    {
        UIView view = AddView(prefab, position, scale, rotate);
        return view.GetComponent<T>();
    }

    public UIView AddView(string prefab, Vector3 position, Vector3 scale, Quaternion rotate)
    {
        // Loads the prefab by path through PrefabsManager before instantiating it.
        GameObject prefabObj = PrefabsManager.getInstance().Load(prefab);
        return AddView(prefabObj, position, scale, rotate);
    }
    public T AddView<T>(GameObject prefab, Vector3 position, Vector3 scale, Quaternion rotate) where T : UIView
    {
        UIView view = AddView(prefab, position, scale, rotate);
        return view.GetComponent<T>();
    }
    public UIView AddView(GameObject prefab, Vector3 position, Vector3 scale, Quaternion rotate)
    {

        // The prefab's root must carry a UIView, or v is null and the next line throws.
        GameObject node = Instantiate(prefab, transform) as GameObject;
        UIView v = node.GetComponent<UIView>();
        // Naming after the prefab keeps the default clone suffix off the instance.
        v.name = prefab.name;
        v.transform.parent = transform;
        v.transform.localPosition = position;
        v.transform.localScale = scale;
        v.transform.localRotation = rotate;
        // Setting parent here is what lets Root and Parent see this view; objects made any other
        // way have no parent.
        v.parent = this;
        return v;
    }

    public void Move(Vector2 src, Vector2 dst, ScreenAction.ScreenActionFinishDelegate callback = null)
    {
        // Starts a screen move action on this object from src to dst over 0.3 seconds.
        ScreenMoveAction action = ScreenAction.StartAction<ScreenMoveAction>(gameObject);
        action.StartAction(src, dst, 0.3f, callback);
    }

    public void RemoveView()
    {
        // Runs the onDestroy hook, queues the object for destruction, then asks Resources to
        // unload assets that are no longer referenced.
        onDestroy();
        Destroy(gameObject);
        Resources.UnloadUnusedAssets();
    }

    public void RemoveChildren()
    {
        // Destroys the children from the last index to the first.
        for (int i = transform.childCount - 1; i >= 0; --i)
        {
            Destroy(transform.GetChild(i).gameObject);
        }
        Resources.UnloadUnusedAssets();
    }
}
