// Stands in for the Navigation4Tilemap asset (a path finder over a Tilemap): with no Tilemap here, the path is the
// row of unit grid cells on the straight line from the player to the destination. SetDest plans it, Walking moves
// the player along it at `speed` units a second of game time, and isDone turns true on arrival.
using System.Collections.Generic;
using UnityEngine;

namespace Navigation4Tilemap
{
    public class Navigation4Tilemap : MonoBehaviour
    {
        public Transform player;
        public float speed = 2.5f;
        public bool isDone = true;

        readonly List<Vector3> path = new List<Vector3>();
        bool walking;

        public void initNavigationMap()
        {
            path.Clear();
            walking = false;
            isDone = true;
        }

        public void SetDest(Vector3 dest)
        {
            path.Clear();
            walking = false;
            isDone = false;
            Vector3 from = player.position;
            int steps = Mathf.CeilToInt(Mathf.Max(Mathf.Abs(dest.x - from.x), Mathf.Abs(dest.y - from.y)));
            for (int i = 1; i < steps; i++)
            {
                Vector3 p = Vector3.Lerp(from, dest, (float)i / steps);
                path.Add(new Vector3((float)System.Math.Round(p.x), (float)System.Math.Round(p.y), from.z));
            }
            path.Add(new Vector3(dest.x, dest.y, from.z));
        }

        public void Walking()
        {
            walking = true;
        }

        void Update()
        {
            if (!walking || player == null) return;
            float step = speed * Time.deltaTime;
            while (path.Count > 0 && step > 0f)
            {
                Vector3 pos = player.position;
                float dist = Vector3.Distance(pos, path[0]);
                if (dist > step) { player.position = Vector3.LerpUnclamped(pos, path[0], step / dist); return; }
                player.position = path[0];
                path.RemoveAt(0);
                step -= dist;
            }
            walking = false;
            isDone = true;
        }
    }
}
