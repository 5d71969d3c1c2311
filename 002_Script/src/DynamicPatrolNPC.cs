/*
 * Extends the distance-streamed NPC so the model follows a patrol path. After the base load it
 * disables the model's AnimationQueuer, plays patrolAnimation and adds a PathPatrol configured
 * from the patrol fields. Distance is measured from where the NPC currently is, and hiding it
 * pauses the patrol while showing it resumes.
 */
using UnityEngine;

class DynamicPatrolNPC : DynamicNPC
{
    public string npcPatrolPathResource = string.Empty;
    public float patrolSpeed = 0.1f;
    public string patrolAnimation = string.Empty;
    public float patrolOffset = 0.0f;
    public float patrolInterval = 0.0f;

    PathPatrol pathPatrol;

    /// <summary>
    /// Once a model exists, its moving position replaces the fixed spawn position; without one, the
    /// patrol's path position is used if a PathPatrol exists.
    /// </summary>
    protected override float _GetSqrtDist()
    {
        if (npcObject == null)
        {
            if (pathPatrol == null)
            {
                return base._GetSqrtDist();
            }
            else
            {
                return (cachedCamera.position - pathPatrol.GetPathPos()).sqrMagnitude;
            }
        }
        else
        {
            return (cachedCamera.position - npcObject.transform.position).sqrMagnitude;
        }
    }
    protected override GameObject _LoadNPC()
    {
        GameObject o = base._LoadNPC();
        if (o != null)
        {
            AnimationQueuer animController = o.GetComponentInChildren<AnimationQueuer>();
            if (animController != null)
            {
                animController.enabled = false;
            }

            Animation anim = o.GetComponentInChildren<Animation>();
            // The animation plays only when a patrol clip name is set and the model has an
            // Animation component.
            if (anim != null && patrolAnimation != string.Empty)
            {
                anim.Play(patrolAnimation);
            }
            pathPatrol = o.AddComponent<PathPatrol>();
            if (pathPatrol != null)
            {
                pathPatrol.SetPath(npcPatrolPathResource, patrolSpeed, patrolOffset, patrolInterval);
            }
        }
        return o;
    }

    protected override void _SetVisibility(bool vis)
    {
        base._SetVisibility(vis);
        if (pathPatrol != null)
        {
            pathPatrol.SetPaused(!vis);
        }
    } 
}
