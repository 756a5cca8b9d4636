// Stand-in for NGUI, the app's UI toolkit: the widgets and tweens that the scripts use. Tweens apply their end value at once.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;

    public float alpha { get { return color.a; } set { color.a = value; } }
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UISprite : UIWidget { }

public class UITexture : UIWidget
{
    public Texture2D mainTexture;
}

public class UIButton : MonoBehaviour
{
    public Color defaultColor = Color.white;
    public Color hover = Color.white;
    public Color pressed = Color.white;
    public Color disabledColor = Color.gray;
}

public class UIInput : MonoBehaviour
{
    public string value = "";
}

public class UISlider : MonoBehaviour
{
    public float value;
}

public class UIGrid : MonoBehaviour
{
    public void AddChild(Transform trans)
    {
        trans.parent = transform;
    }

    public List<Transform> GetChildList()
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            list.Add(transform.GetChild(i));
        }
        return list;
    }
}

public class UICenterOnChild : MonoBehaviour
{
    public GameObject centeredObject;

    public void CenterOn(Transform target)
    {
        centeredObject = target.gameObject;
    }
}

// Forward scales its object to one, reverse to zero.
public class TweenScale : MonoBehaviour
{
    public void PlayForward()
    {
        transform.localScale = Vector3.one;
    }

    public void PlayReverse()
    {
        transform.localScale = Vector3.zero;
    }
}

// Forward brings the widget of its object to alpha 1, reverse (and a reset) to 0.
public class TweenAlpha : MonoBehaviour
{
    public void PlayForward()
    {
        GetComponent<UIWidget>().alpha = 1;
    }

    public void PlayReverse()
    {
        GetComponent<UIWidget>().alpha = 0;
    }

    public void ResetToBeginning()
    {
        PlayReverse();
    }
}
