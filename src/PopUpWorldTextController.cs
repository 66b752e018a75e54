/*
 * Pooled floating text in the world, optionally with a resource icon. CreatePopUpText fetches the
 * "PopUpWorldText" prefab from the world environment system, pops or creates an instance through
 * the pool manager, then places it and sets its text. Create starts a per-frame loop that forces
 * the text's and icon's alpha to the alpha field, and OnPush resets the label offset and hides the
 * icon. Icon sprites are cached in a static dictionary shared by all instances.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;


public class PopUpWorldTextController : UnityPoolObject
{
    private static string texturePath = "Textures/Interface/";
    /// <summary>
    /// Static, so every instance shares it. It is filled once, keyed by lower-case resource name.
    /// </summary>
    private static Dictionary<string, Sprite> resSprites = new Dictionary<string, Sprite>();

    [SerializeField]
    private Text textObj;

    [SerializeField]
    private float alpha;

    [SerializeField]
    private Image imageObj;

    protected override void Awake()
    {
        base.Awake();

        // Only the first instance to wake fills the cache. Later ones see a non-zero count and
        // skip, so the Add calls never meet duplicate keys.
        if (resSprites.Count == 0)
        {
            resSprites.Add("wood", SpritesCollection.GetInstance().GetSprite("res_wood"));
            resSprites.Add("stone", SpritesCollection.GetInstance().GetSprite("res_stone"));
        }
    }

    /// <summary>
    /// Создает новый PopUpTextObject с заданным текстом в указанных координатах.
    /// </summary>
    /// <param name="text">Текст.</param>
    /// <param name="position">Переменная типа <see cref="UnityEngine.Vector3"/>. Позиция в мире для нового объекта.</param>
    /// <returns>Экземпляр PopUpWorldTextController.</returns>
	public static PopUpWorldTextController CreatePopUpText(string text, Vector3 position)
    {
        UnityPoolObject prefabObject = Singleton<WorldGeneration.WorldEnvironmentSystem>.GetInstance().GetPrefabObject("PopUpWorldText");

        // The prefab must carry this component, since the as-cast yields null otherwise.
        PopUpWorldTextController PopUpText = UnityPoolManager.GetInstance().PopOrCreate(prefabObject) as PopUpWorldTextController;

        PopUpText.myTransform.position = position;
        PopUpText.myTransform.rotation = Quaternion.identity;

        PopUpText.textObj.text = text;

        return PopUpText;
    }

    public static PopUpWorldTextController CreatePopUpText(string text, Vector3 position, string res)
    {
        PopUpWorldTextController PopUpText = CreatePopUpText(text, position);
        // Lower-cases the key, so "Wood" and "wood" both find the wood sprite. A name other than
        // wood or stone is not in the dictionary, and the indexer throws KeyNotFoundException.
        PopUpText.imageObj.sprite = resSprites[res.ToLower()];
        PopUpText.imageObj.enabled = true;

        return PopUpText;
    }

    public override void Create()
    {
        base.Create();

        // AlphaChanger loops without end, so it runs as long as the object stays active.
        StartCoroutine(AlphaChanger());
    }

    public override void OnPush()
    {
        base.OnPush();

        textObj.rectTransform.anchoredPosition = Vector2.zero;
        imageObj.enabled = false;
    }

    public void SetColor(Color color)
    {
        // Replaces the caller's alpha with the alpha field. AlphaChanger would apply the same
        // alpha at the end of the frame anyway.
        color.a = alpha;
        textObj.color = color;
    }

    public void SetFontSize(int fontSize)
    {
        textObj.fontSize = fontSize;
    }

    public void SetFont(Font font)
    {
        textObj.font = font;
    }

    private void Start()
    {

    }

    /// <summary>
    /// Re-applies the alpha field every frame to the text and, if one is assigned, the icon. Any
    /// change to alpha therefore shows on both within a frame.
    /// </summary>
    private IEnumerator AlphaChanger()
    {
        while (true)
        {
            Color color = textObj.color;
            color.a = alpha;
            textObj.color = color;

            if (imageObj)
            {
                imageObj.color = color;
            }


            yield return new WaitForEndOfFrame();
        }
    }
}
