using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class EditorIconDrawer : MonoBehaviour
{

    public Sprite Icon;


#if UNITY_EDITOR

    void Update()
    {
        if (Icon != null)
        {
            Texture2D t2dIcon = SpriteUtility.GetSpriteTexture(this.Icon, false);
            var pAssemblyEditorGUIUtility = System.Reflection.Assembly.Load("UnityEditor").GetType("UnityEditor.EditorGUIUtility");
            var mi = pAssemblyEditorGUIUtility.GetMethod("SetIconForObject");
            mi.Invoke(null, new System.Object[] { gameObject, t2dIcon });
        }
    }
#endif
}
