/*
 * An aim marker that follows the mouse over the ground. On left click it queues a Move task for
 * target to that point and removes itself; Escape cancels it.
 */
using UnityEngine;

public class Crosshair : MonoBehaviour
{
    public GameObject target;
    Vector3 targetPos = Vector3.zero;
    void Update()
    {
        // Ray limited to 100 units. On a miss the last hit point stays in targetPos.
        if(Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit, 100))
        {
            targetPos = hit.point;
            targetPos.y = 0.2f;

            // Size grows with distance: a hit 40 units away gives scale 2 on x and z, and the
            // marker is shifted back by half of that.
            var scale = (Vector3.one/20)*hit.distance;
            scale.y = 0;
            transform.position = targetPos - scale / 2;
            scale.y = 1;
            transform.localScale = scale;
        }
        

        if (Input.GetKey(KeyCode.Escape))
        {
            Destroy(this.gameObject);
        }
        else if (Input.GetMouseButtonDown(0))
        {
            RobotManager.instance.tasks.Add(new Task
            {
                target = target, 
                robotNeeded = target.GetComponent<WorkingThing>().Weight,
                task = Task.TaskType.Move,
                targetPos = targetPos
            });
            Destroy(this.gameObject);
            
        }
    }
}
