/*
 * Base for widgets that persist across scene loads. Awake calls Initialize, every Update calls
 * Draw, and OnDestroy calls OnDismiss, an optional hook.
 */
using UnityEngine;

public abstract class HUDWidget : MonoBehaviour
{
    [HideInInspector]
    public Garmerel.Log.HUDNode ParentNode;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        Initialize();
    }

    public abstract void Initialize();

    void Update()
    {
        Draw();
    }

    public abstract void Draw();

    void OnDestroy()
    {
        OnDismiss();
    }

    public virtual void OnDismiss()
    { }
}
