/*
 * The troops of the cross-server battle map by npc id: a pool of character objects made from one
 * prefab, what Lua sets on each, their marches and their visibility.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CrossServerBattle
{
    /// <summary>
    /// Keeps the troops of the cross-server battle map by npc id. Each troop is a pooled object
    /// loaded from one prefab path and parented under a root object. Initialize must run first: it
    /// clears earlier state, creates the root and pre-loads the pool. CreateCharacter takes a
    /// pooled object, or loads one, and registers it; DeleteCharacter hands it back. The other
    /// calls do nothing for unknown ids.
    /// </summary>
    public class CharacterManager
    {
        private string m_prefabPath;
        private string m_namePrefix = string.Empty;
        private GameObject m_root;
        private readonly Stack<GameObject> m_pool = new Stack<GameObject>();
        /// <summary>
        /// Holds one entry per live npc id. Pooled objects are not in it, and an object is in at
        /// most one of the two collections at a time.
        /// </summary>
        private readonly Dictionary<long, Character> m_characters = new Dictionary<long, Character>();

        /// <summary>Side of the map's grid in cells; kept for the map's lookups.</summary>
        public int CubeCountOneAxis { get; private set; }

        public void Initialize(string path, string namePrefix, int cubeCountOneAxis, int poolSize)
        {
            // Destroys any root left by an earlier Initialize, so a second call does not leave the
            // old pool behind.
            Clear();
            m_prefabPath = path;
            m_namePrefix = namePrefix ?? string.Empty;
            CubeCountOneAxis = cubeCountOneAxis;
            m_root = new GameObject("CharacterPool");
            // Pre-loads poolSize objects. A failed load stops the loop, so the pool can end up
            // holding fewer.
            for (int i = 0; i < poolSize; ++i)
            {
                GameObject go = NewObject();
                if (go == null)
                {
                    break;
                }
                go.SetActive(false);
                m_pool.Push(go);
            }
        }

        private GameObject NewObject()
        {
            if (string.IsNullOrEmpty(m_prefabPath))
            {
                return null;
            }
            GameObject go = VALSANEX.ResourceMgr.SyncLoadResource(m_prefabPath, true, true);
            if (go != null)
            {
                // m_root is set by Initialize and is null before it, so objects can only be
                // created after Initialize.
                go.transform.parent = m_root.transform;
            }
            return go;
        }

        public GameObject CreateCharacter(long npcId)
        {
            Character character;
            // An id already present returns its current object unchanged. A repeated create
            // neither takes another pooled object nor resets any fields.
            if (m_characters.TryGetValue(npcId, out character))
            {
                return character.gameObject;
            }
            GameObject go = m_pool.Count > 0 ? m_pool.Pop() : NewObject();
            if (go == null)
            {
                return null;
            }
            go.name = m_namePrefix + npcId;
            go.SetActive(true);
            // A pooled object keeps its Character and the values from its last use. Only npcId is
            // set here; the rest waits for SetCharacterAttributes.
            character = go.GetComponent<Character>() ?? go.AddComponent<Character>();
            character.npcId = npcId;
            m_characters.Add(npcId, character);
            return go;
        }

        public Character GetCharacter(long npcId)
        {
            Character character;
            return m_characters.TryGetValue(npcId, out character) ? character : null;
        }

        public void SetCharacterAttributes(long npcId, int animStatusOpen, int animStatusJump, List<int> effectIds, int birthEffect,
            int prefabId, int headIconNumber, Color color, int country, Vector3 pos, float speed, int bodyEffect, float animSpeed,
            Material material)
        {
            Character c = GetCharacter(npcId);
            if (c == null)
            {
                return;
            }
            c.animOpen = animStatusOpen != 0;
            c.animJump = animStatusJump != 0;
            c.effectIds = effectIds;
            c.birthEffect = birthEffect;
            c.prefabId = prefabId;
            c.headIconNumber = headIconNumber;
            c.country = country;
            c.speed = speed;
            c.bodyEffect = bodyEffect;
            c.animSpeed = animSpeed;
            c.transform.position = pos;
            foreach (Renderer r in c.GetComponentsInChildren<Renderer>(true))
            {
                // The tint is written to the shared material, so every renderer using that same
                // material, on this character or another, gets this color.
                if (material != null)
                {
                    r.sharedMaterial = material;
                }
                if (r.sharedMaterial != null)
                {
                    r.sharedMaterial.color = color;
                }
            }
        }

        /// <summary>Starts the character again on the way from one city to the other, at its speed.</summary>
        public void ResetCharacterSpeed(long npcId, int cityIdFrom, int cityIdTo)
        {
            Character c = GetCharacter(npcId);
            if (c != null)
            {
                // When no road joins the cities, GetPath returns an empty list, and March then
                // leaves the character standing.
                c.March(VALSANEX.Singleton<PathManager>.Instance().GetPath(cityIdFrom, cityIdTo));
            }
        }

        public void SetCharacterVisible(long npcId, bool visible)
        {
            Character c = GetCharacter(npcId);
            if (c != null)
            {
                // An inactive object gets no Update, so hiding a marching character also halts its
                // march until it is shown again.
                c.gameObject.SetActive(visible);
            }
        }

        /// <summary>Stops the character and forgets what was set on it.</summary>
        public void ClearCharacter(long npcId)
        {
            Character c = GetCharacter(npcId);
            if (c != null)
            {
                c.Stop();
                c.effectIds = new List<int>();
            }
        }

        /// <summary>Gives the character's object back to the pool.</summary>
        public void DeleteCharacter(long npcId)
        {
            Character c = GetCharacter(npcId);
            if (c == null)
            {
                return;
            }
            m_characters.Remove(npcId);
            c.gameObject.SetActive(false);
            m_pool.Push(c.gameObject);
        }

        public void Clear()
        {
            m_characters.Clear();
            m_pool.Clear();
            if (m_root != null)
            {
                // Destroying the root also destroys every pooled and active character parented
                // under it. Unity does this at the end of the frame.
                Object.Destroy(m_root);
                m_root = null;
            }
        }
    }
}
