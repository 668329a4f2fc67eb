/*
 * Advances a _TimeMod float on this object's material over time, wrapping it between 0 and 1, for
 * any material whose shader has that property.
 */
using UnityEngine;

public class ShaderScroller : MonoBehaviour
{
    Material CachedMaterial;
    float incrementValue;
    float deltaMod = 0.1f;

	// Use this for initialization
	void Start ()
    {
        CachedMaterial = gameObject.GetComponent<Renderer>().material;

        // Unity appends "(Instance)" to a per-renderer material copy's name. These four atlas
        // materials scroll at 0.005 per second instead of 0.1.
        if (CachedMaterial.name == "CMDAtlas_Screens (Instance)")
        {
            deltaMod = 0.005f;
        }

        if (CachedMaterial.name == "LABAtlas_Screens (Instance)")
        {
            deltaMod = 0.005f;
        }

        if (CachedMaterial.name == "PROAtlas_Screens (Instance)")
        {
            deltaMod = 0.005f;
        }

        if (CachedMaterial.name == "TESTAtlas_Screens (Instance)")
        {
            deltaMod = 0.005f;
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (CachedMaterial != null && CachedMaterial.HasProperty("_TimeMod"))
        {
            incrementValue += Time.deltaTime * deltaMod;
            // At 0.1 per second the value wraps every ten seconds; at 0.005 it wraps every 200.
            incrementValue %= 1;
            CachedMaterial.SetFloat("_TimeMod", incrementValue);
        }
	}
}
