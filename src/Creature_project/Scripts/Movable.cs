/*
 * Abstract base for scrolling level pieces. Awake fills the renderer list and caches the transform
 * and its local position at wake time. Bounds and sizes are then derived from the transform
 * position plus the serialized centre offset and combined size, which calculateBounds fills from
 * child sprites or a mesh. Subclasses supply reset and collider enabling, and may override the
 * bound getters.
 */
using System.Collections.Generic;
using UnityEngine;


public abstract class Movable : MonoBehaviour {
    [Header("Prefab name")]
    public string prefabPath = "";

    /// <summary>
    /// Entry 0 is the renderer that setNewSprite changes; Awake adds this object's own
    /// SpriteRenderer when the list is empty.
    /// </summary>
    public List<SpriteRenderer> spriteRenderer; //In case of more than one sprite
    [HideInInspector] public Transform t;       //Used components

    [Space]
    [Header("Multiple sprites case")]
    [SerializeField] public float centerXOffset;
    [SerializeField] public float centerYOffset;
    /// <summary>
    /// Filled by calculateBounds; getWorldSize returns it, so the left, right, top and bottom
    /// bounds all depend on it.
    /// </summary>
    [SerializeField] public Vector3 combinedSize;

    //Global misc parameters
    public Vector3 prefabPosition;


    public abstract void resetToDefaultState(AbstractContainer container);
    public abstract void enableColliders();

    protected virtual void Awake() {
        
        if (spriteRenderer.Count == 0) {
            spriteRenderer.Add(GetComponent<SpriteRenderer>());
        }

        t = GetComponent<Transform>();
        
        // Local position captured at wake time.
        prefabPosition = t.localPosition;
    }

    protected virtual void Start() {
        
    }
    

    public virtual Vector3 getWorldSize() {

        return combinedSize;
    }

    /// <summary>
    ///     Returns width of a sprite/combined sprites
    /// </summary>
    public virtual float getObjectWidth() {
        
        return getWorldSize().x;
    }

    /// <summary>
    ///     Returns height of a sprite/combined sprites
    /// </summary>
    public virtual float getObjectHeight() {

        // Equals combinedSize.y unless a subclass overrides the top or bottom getters.
        return getTopBoundPosition()-getBottomBoundPosition();
    }

    public virtual float getRightBoundPosition() {

        // Example: with x=10, centerXOffset=1.5 and width 5, this gives 10+1.5+2.5=14, and the
        // left bound gives 9.
        return t.position.x + centerXOffset + getWorldSize().x / 2;
    }

    public virtual float getLeftBoundPosition() {

        return t.position.x + centerXOffset - getWorldSize().x / 2;
    }

    public virtual float getBottomBoundPosition() {

        // Vertical bounds are centred on the transform's y; centerYOffset is not applied here.
        return t.position.y - getWorldSize().y/2;
    }

    public virtual float getTopBoundPosition() {

        return t.position.y + getWorldSize().y/2;
    }

    private void OnDrawGizmosSelected() {
        // In the editor, draws the combined box, offset on both axes, in semi-transparent magenta
        // while the object is selected.
        Gizmos.color = new Color(1f, 0f, 1f, 0.5f);
        Gizmos.DrawCube(
            new Vector3(transform.position.x + centerXOffset, transform.position.y + centerYOffset, transform.position.z), new Vector3(combinedSize.x, combinedSize.y, 1));
    }
    
    

    //*********************** UTILITY

    public float[] calculateBounds()
    {
        // Gathers renderers on this object and all its children, using their world positions.
        SpriteRenderer[] spriteRendereres = GetComponentsInChildren<SpriteRenderer>();
        
        Debug.Log("Found sprite renderers count: " + spriteRendereres.Length);
								
        float minXOffset = 0f;
        float maxXOffset = 0f;
        float minYOffset = 0f;
        float maxYOffset = 0f;

        

        // The first renderer seeds the four extremes and later ones only widen them, so with no
        // renderers all four stay 0.
        for (int i = 0; i < spriteRendereres.Length; i++)
        {
            if (i == 0)
            {
                minXOffset = spriteRendereres[i].transform.position.x - spriteRendereres[i].sprite.bounds.size.x / 2;
                maxXOffset = spriteRendereres[i].transform.position.x + spriteRendereres[i].sprite.bounds.size.x / 2;
                minYOffset = spriteRendereres[i].transform.position.y - spriteRendereres[i].sprite.bounds.size.y / 2;
                maxYOffset = spriteRendereres[i].transform.position.y + spriteRendereres[i].sprite.bounds.size.y / 2;
            }
            else
            {
                if (spriteRendereres[i].transform.position.x - spriteRendereres[i].sprite.bounds.size.x / 2 < minXOffset)
                    minXOffset = spriteRendereres[i].transform.position.x - spriteRendereres[i].sprite.bounds.size.x / 2;
                
                if (spriteRendereres[i].transform.position.x + spriteRendereres[i].sprite.bounds.size.x / 2 > maxXOffset)
                    maxXOffset = spriteRendereres[i].transform.position.x + spriteRendereres[i].sprite.bounds.size.x / 2;
                
                if (spriteRendereres[i].transform.position.y - spriteRendereres[i].sprite.bounds.size.y / 2 < minYOffset)
                    minYOffset = spriteRendereres[i].transform.position.y - spriteRendereres[i].sprite.bounds.size.y / 2;
                
                if (spriteRendereres[i].transform.position.y + spriteRendereres[i].sprite.bounds.size.y / 2 > maxYOffset)
                    maxYOffset = spriteRendereres[i].transform.position.y + spriteRendereres[i].sprite.bounds.size.y / 2;

            }
        }
        MeshFilter meshFilter = GetComponent<MeshFilter>();
        // A mesh replaces any sprite-derived extremes with its shared-mesh size centred on this
        // transform.
        if (meshFilter != null) {
            float width = meshFilter.sharedMesh.bounds.size.x;
            float height = meshFilter.sharedMesh.bounds.size.y;
            minXOffset = transform.position.x - width / 2;
            maxXOffset = transform.position.x + width / 2;
            minYOffset = transform.position.y - height / 2;
            maxYOffset = transform.position.y + height / 2;
        }

        // Example: two sprites 2 wide at x=0 and x=3 give min -1 and max 4; with the transform at
        // 0, centerXOffset is 1.5 and the width is 5.
        centerXOffset = (maxXOffset + minXOffset) / 2 - transform.position.x;
        combinedSize.x = Mathf.Abs(maxXOffset - minXOffset);

        centerYOffset = (maxYOffset + minYOffset) / 2 - transform.position.y;
        combinedSize.y = Mathf.Abs(maxYOffset - minYOffset);
        
        // Returns the four stored values in the order centre x, centre y, width, height.
        return new float [] {centerXOffset,centerYOffset, combinedSize.x, combinedSize.y};
    } 
    
    protected void setNewSprite(Sprite sprite) {
        
        // Only the first renderer changes, so the list must be non-empty.
        spriteRenderer[0].sprite = sprite;
    }
    
}
