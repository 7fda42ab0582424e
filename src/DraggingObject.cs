/*
 * Lets the player drag a world object with the mouse while it is drawn in front of the scene.
 * Start moves every child sprite to the "dragging" sorting layer and the object to z -1, keeping
 * the old z for OnDestroy to restore. OnMouseDrag pauses camera movement, follows the cursor in
 * world space and tints the sprite white or red by Game's placement check. OnMouseUp resumes the
 * camera and puts the sprites back on the "world" layer. 2D collisions also tint red on enter and
 * white on exit, and Update refreshes the HUD build panel every frame.
 */
using UnityEngine;

public class DraggingObject : MonoBehaviour
{
    float origZ;

    // Use this for initialization
    void Start()
    {
        //move this object to front.
        var renderers = GetComponentsInChildren<SpriteRenderer>();
        foreach (var renderer in renderers)
        {
            renderer.sortingLayerName = "dragging";
        }
        Vector3 p = gameObject.transform.position;
        // Saved before z changes so OnDestroy can restore the starting depth; x and y stay
        // wherever the drag left them.
        origZ = gameObject.transform.position.z;
        gameObject.transform.position = new Vector3(p.x, p.y, -1f);
    }

    void OnDestroy()
    {
        //move this object back to origin Z.
        Vector3 p = gameObject.transform.position;
        gameObject.transform.position = new Vector3(p.x, p.y, origZ);
    }

    void OnMouseDrag()
    {
        Camera.main.gameObject.GetComponent<CameraMovement>().pause = true;
        Vector3 pos = Input.mousePosition;
        // ScreenToWorldPoint needs a distance from the camera as z. Negating the camera's z gives
        // that distance to the z 0 plane, e.g. 10 for a camera at z -10.
        pos.z = -Camera.main.gameObject.transform.position.z;
        Vector3 objPos = Camera.main.ScreenToWorldPoint(pos);
        // The dragged object is pinned at z -1 instead of the projected z.
        gameObject.transform.position = new Vector3(objPos.x, objPos.y, -1f);
        
        var renderers = GetComponentsInChildren<SpriteRenderer>();
        foreach (var renderer in renderers)
        {
            renderer.sortingLayerName = "dragging";
        }
        // Only the root sprite is tinted. The collision callbacks write the same colour, so
        // whichever runs last decides it.
        if (Game.Instance.IsPlacementValid(gameObject.GetComponent<GameEntity> ())) {
            GetComponent<SpriteRenderer>().color = Color.white;
        } else {
            GetComponent<SpriteRenderer>().color = Color.red;    
        }

    }

    void OnMouseUp()
    {
        // Sprites return to the "world" layer on release, but z stays at -1 until the object is
        // destroyed.
        Camera.main.gameObject.GetComponent<CameraMovement>().pause = false;
        var renderers = GetComponentsInChildren<SpriteRenderer>();
        foreach (var renderer in renderers)
        {
            renderer.sortingLayerName = "world";
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        Debug.Log("OnCollisionEnter2D");
        gameObject.GetComponent<SpriteRenderer>().color = Color.red;
    }

    void OnCollisionExit2D(Collision2D collisionInfo)
    {
        Debug.Log("OnCollisionExit2D");
        gameObject.GetComponent<SpriteRenderer>().color = Color.white;
    }

    void Update()
    {
        // The HUD is found by object name on every frame and asked to refresh its build panel
        // while this object exists.
        HUD hud = GameObject.Find("HUD").GetComponent<HUD>();
        hud.UpdateBuildPanel();
        SpriteRenderer r = GetComponent<SpriteRenderer>();
        if (r != null)
        {

            // Sorting order 1 is applied again every frame, to the root sprite only.
            r.sortingOrder = 1;
        }
    }
}
