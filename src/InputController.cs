/*
 * Turns a tap on the stage into a lock-on target while spawning is active. On Android it checks
 * every touch that began this frame; elsewhere it treats the mouse as a single pointer. The first
 * tap that hits the stage collider and is not over UI attacks any boss under it, sets the lock-on
 * point and drops a marker that is destroyed after 1.5 seconds. Any later touches in that frame
 * are ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InputController : MonoBehaviour
{
    [SerializeField]
    private int stageId;
    [SerializeField]
    private SpawnController spawnController;
    [SerializeField]
    private Collider2D colStage;
    [SerializeField]
    private GameObject pfPoint;
    void Update()
    {
        if(!spawnController.isSpawning)
        {
            return;
        }

        for(int i = 0; i < getTouchCount(); i ++)
        {
            if (isTouchPhaseBegan(i))
            {
                // A ray with zero direction returns every collider under the point, so one query
                // covers both the stage check and the boss lookup.
                RaycastHit2D[] hit = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(getTouchPos(i)), Vector2.zero);
                if (isStageTouched(hit) && !isUITouched(i))
                {
                    // getTouchedBoss returns null when no boss is under the tap, and that null is
                    // passed on unchanged.
                    spawnController.attackBossByTouch(getTouchedBoss(hit));
                    var tPos = Camera.main.ScreenToWorldPoint(getTouchPos(i));
                    // Zeroing z keeps the lock-on point and the marker on the 2D plane rather than
                    // at the camera's depth.
                    tPos.z = 0f;
                    spawnController.setLockOn(tPos);
                    var point = Instantiate(pfPoint, transform);
                    point.transform.position = tPos;
                    Destroy(point, 1.5f);
                    // Returning stops processing after the first valid tap of the frame.
                    return;
                }
            }
        }
    }

    private bool isUITouched(int i)
    {
        var id = -1;
        if(Application.platform == RuntimePlatform.Android)
        {
            // On Android the pointer id is the touch's finger id. Elsewhere -1 stands for the mouse.
            id = Input.GetTouch(i).fingerId;
        }
        return EventSystem.current.IsPointerOverGameObject(id);
    }

    private bool isTouchPhaseBegan(int i)
    {
        if(Application.platform != RuntimePlatform.Android)
        {
            // Outside Android getTouchCount returns 1, so i is 0 and this checks for the left
            // mouse button being released this frame.
            return Input.GetMouseButtonUp(i);
        }
        else
        {
            return Input.GetTouch(i).phase == TouchPhase.Began;
        }
    }

    private int getTouchCount()
    {
        if(Application.platform != RuntimePlatform.Android)
        {
            return 1;
        }
        else
        {
            return Input.touchCount;
        }
    }

    private BossController getTouchedBoss(RaycastHit2D[] hit)
    {
        if(hit == null)
        {
            return null;
        }
        // Bosses are checked in list order, and the first one whose own Collider2D is among the
        // hits is returned.
        foreach(BossController germController in spawnController.getBossList())
        {
            foreach(RaycastHit2D h in hit)
            {
                if (h.collider == germController.GetComponent<Collider2D>())
                {
                    return germController;
                }
            }
        }
        return null;
    }

    private bool isStageTouched(RaycastHit2D[] hit)
    {
        if(hit == null)
        {
            return false;
        }
        foreach(RaycastHit2D h in hit)
        {
            if (h.collider == colStage)
            {
                return true;
            }
        }
        return false;
    }

    private Vector3 getTouchPos(int touchIdx)
    {
        if(Application.platform != RuntimePlatform.Android)
        {
            return Input.mousePosition;
        }
        else
        {
            return Input.GetTouch(touchIdx).position;
        }
    }
}
