/*
 * Hides chunk layer gameobjects that sit behind nearer geometry, using a coarse panoramic depth
 * buffer centred on the camera. Chunks register through Add with an AABB whose cells hold smoothed
 * sample points. When the camera has moved or turned enough, Update clears the buffer and seeds it
 * with nearby chunk positions. It then walks the registered volumes: close ones write their sample
 * distances into the buffer, and far in-view ones are tested against it by HandleVolume and
 * switched on or off through OccluderVolume.Enable. All state is static and shared, Init must run
 * before the buffers or the table are touched, every table access is locked, and while noOcclusion
 * is true Add, Remove, Update and AABB.Add return at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Deals with occluding chunk gameobjects
public class OcclusionManager
{
    /// <summary>
    /// Width and height of the square depth buffer and position cache. It is read when those arrays
    /// are allocated, while GetDepth, GetIndex and SetPosCache bound-check against the current
    /// value, so it should not change once Init has run.
    /// </summary>
    public static int depthBufferSize = 64;
    
    /// <summary>
    /// Collects sample points of a chunk into up to eight 8-unit cells of a 16-unit cube, keeping
    /// one smoothed position and a sample count per cell; HandleVolume tests these cell positions
    /// against the depth buffer.
    /// </summary>
    public class AABB
    {
        public struct CoverageData
        {
            /// <summary>
            /// Number of samples merged after the first one; HandleVolume only lets a cell write
            /// depth once this reaches 4, that is five samples.
            /// </summary>
            public int count;
            /// <summary>
            /// Position local to the 16-unit cube, each axis between 0 and 16.
            /// </summary>
            public Vector3 validPosition;

            public CoverageData(Vector3 _validPosition)
            {
                count = 0;
                validPosition = _validPosition;
            }
        }

        /// <summary>
        /// Keyed by cell index per axis: 0 for the lower 8 units, 1 for the upper.
        /// </summary>
        public Dictionary<Vector3i, CoverageData> coverage;

        public AABB()
        {
            coverage = new Dictionary<Vector3i, CoverageData>();
        }

        /// <summary>
        /// Reduces a point to its position inside its 16-unit cube and adds it to the cell it falls
        /// in. Example: (19, 5, 12) gives local (3, 5, 12), per-cell remainders 3, 5 and 4 all lie
        /// inside 2..6, so it goes to key (0, 0, 1).
        /// </summary>
        public void Add(Vector3 _v)
        {
            if (noOcclusion)
                return;

            // C# float remainder keeps the dividend's sign, so negative coordinates give negative
            // local values, which the 2.0 lower bound below then rejects.
            float cx = _v.x % 16.0f;
            float cy = _v.y % 16.0f;
            float cz = _v.z % 16.0f; 

            bool x = cx <= 8.0f;
            bool y = cy <= 8.0f;
            bool z = cz <= 8.0f;

            Vector3 convertedV = new Vector3();
            convertedV.x = cx;
            convertedV.y = cy;
            convertedV.z = cz;

            Vector3i key = Vector3i.zero; // one of the key maps
            key.x = Mathf.FloorToInt(cx / 8.0f);
            key.y = Mathf.FloorToInt(cy / 8.0f);
            key.z = Mathf.FloorToInt(cz / 8.0f);

            // leaving out border values
            if (cx % 8.0f < 6.0f)
            {
                // Each axis must sit strictly between 2 and 6 within its 8-unit cell; points on or
                // outside those bounds are dropped.
                if (cx % 8.0f > 2.0f)
                    if (cy % 8.0f < 6.0f)
                        if (cy % 8.0f > 2.0f)
                            if (cz % 8.0f < 6.0f)
                                if (cz % 8.0f > 2.0f)
                                {
                                    CoverageData cov;
                                    // A repeat hit moves the stored position halfway toward the
                                    // new point: stored (3, 5, 12) and new (5, 5, 12) give mid (2,
                                    // 0, 0), a new position (4, 5, 12) and count 1.
                                    if (coverage.TryGetValue(key, out cov))
                                    {
                                        Vector3 mid = convertedV - cov.validPosition ;
                                        cov.validPosition = cov.validPosition + mid.normalized * mid.magnitude * 0.5f;
                                        cov.count++;
                                        coverage[key] = cov;
                                    }
                                    else
                                    {
                                        // The first sample starts the cell with count 0.
                                        coverage.Add(key, new CoverageData(convertedV));
                                    }
                                }
            }
        }

        /// <summary>
        /// Merges another AABB's cells, adding only keys not yet present; existing cells keep their
        /// own position and count. A null argument is ignored.
        /// </summary>
        public void Add(AABB _aabb)
        {
            if (noOcclusion)
                return;

            if (_aabb == null)
                return;

            foreach (KeyValuePair<Vector3i, AABB.CoverageData> kvp in _aabb.coverage)
            {
                if (!coverage.ContainsKey(kvp.Key))
                {
                    coverage.Add(kvp.Key, kvp.Value);
                }
            }
        }
    }

    /// <summary>
    /// Groups every chunk layer registered under one world position with a shared AABB, and
    /// switches their rendering together.
    /// </summary>
    private class OccluderVolume
    {
        private GameObject occluderVolume;
        private GameObject markerOne;
        public string name;
        /// <summary>
        /// Last state passed to Enable; a new volume starts as rendering.
        /// </summary>
        private bool enabled;

        // the child gameobject's of the chunk gameobject layer
        private List<ChunkGameObjectLayer> m_layers;
        public AABB aabb;

        /// <summary>
        /// A null AABB is replaced by an empty one so callers can merge into aabb without a check.
        /// </summary>
        public OccluderVolume(ChunkGameObjectLayer _layer, string _name, AABB _aabb)
        {
            m_layers = new List<ChunkGameObjectLayer>();
            m_layers.Add(_layer);
            name = _name;
            enabled = true;

            if (_aabb == null)
            {
                aabb = new AABB();
            }
            else
            {
                aabb = _aabb;
            }
        }

        ~OccluderVolume()
        {

        }

        public void Add(ChunkGameObjectLayer _layer)
        {
            m_layers.Add(_layer);
        }

        public int Count()
        {
            return m_layers.Count;
        }

        /// <summary>
        /// Calls Rendering on the layers only when the requested state differs from the stored one,
        /// then returns whether any layer was non-null; Update drops the volume on false. A call
        /// with the current state does nothing and returns true.
        /// </summary>
        public bool Enable(bool _subState)
       { 
            if(enabled != _subState)
            {
                enabled = _subState; 
                bool result = false;
                foreach (ChunkGameObjectLayer layer in m_layers)
                {
                    if (layer != null)
                    {
                        result = true;
                        layer.Rendering(_subState);
                    }
                }
                return result;
            }

            return true; 
        }
    }

    private struct PositionStore
    {
        public Vector3 position;
    }

    /// <summary>
    /// Set by HandleVolume to a cached occluder position found while testing one volume; Update
    /// treats a zero position as no occluder.
    /// </summary>
    private static PositionStore currentOccluder;

    /// <summary>
    /// Switched by Enable; Update does no work while false.
    /// </summary>
    private static bool isEnabled = true;
    private static bool noOcclusion = true;

    /// <summary>
    /// Distance from the camera per direction cell; 0 marks an empty cell, which GetDepth reports
    /// as 999999.
    /// </summary>
    private static float[,] depthBuffer = null;
    /// <summary>
    /// World position of whatever last wrote each depth cell; allocated lazily by SetPosCache or
    /// PosCache.
    /// </summary>
    private static PositionStore[,] posCache = null;
    /// <summary>
    /// Registered volumes keyed by chunk world position; created by Init and locked on for every
    /// access.
    /// </summary>
    private static Dictionary<Vector3i, OccluderVolume> occluders = null;

    private static bool initDone = false;
    public static Camera mainCamera = null;
    private static bool debugStuff = false;

    /// <summary>
    /// Clamped by SetLOD to 0..2.
    /// </summary>
    private static int LOD = 2;

    /// <summary>
    /// Cosine threshold used by HandleVolume: a sample whose direction is more than about 41
    /// degrees from the cached occluder's direction counts as visible.
    /// </summary>
    public static float OCV_OccluderAngle = 0.75f;
    /// <summary>
    /// Volumes nearer than this are set rendering and feed the depth buffer rather than being
    /// tested.
    /// </summary>
    public static float OCV_CloseRange = 25.0f;

    /// <summary>
    /// Cleared by Reset; the next Update sets it again and returns, and Add ignores new volumes
    /// until then.
    /// </summary>
    private static bool initial = true;
    /// <summary>
    /// Cosine threshold for a turn: the forward vector must move more than about 11.5 degrees from
    /// the stored one to trigger an update.
    /// </summary>
    public static float OCV_UpdateCamAngle = 0.98f;
    private static GameObject debugger = null;
    /// <summary>
    /// Dot-product threshold between camera forward and a volume's direction, not an angle; at its
    /// starting 0 the view cone is the forward half-space.
    /// </summary>
    private static float fov = 0.0f;
    // offsetting for depth buffer

    private static float depthOffset = 3.1f;

    private static bool debugColourToggle = false;
    /// <summary>
    /// Keys collected during Update's loop and removed after it, since the dictionary cannot change
    /// while it is enumerated.
    /// </summary>
    private static List<Vector3i> pendingRemove = null;
    /// <summary>
    /// Camera pose at the last accepted change; it is only replaced once a threshold is passed, so
    /// slow drift adds up until it triggers.
    /// </summary>
    private static Vector3 lastCameraPosition = Vector3.zero;
    private static Vector3 lastCameraForward = Vector3.forward;
    
    public static void Enable(bool _on)
    {
        // Init first so occluders exists before it is locked.
        Init();

        isEnabled = _on;
        lock (occluders)
        {
            foreach (KeyValuePair<Vector3i, OccluderVolume> kvp in occluders)
            {
                kvp.Value.Enable(true); // every volume renders until an update tests it
            }
        }
    }

    public static bool IsEnabled()
    {
        return isEnabled;
    }

    public static void SetCloseRange(float _val)
    {
        OCV_CloseRange = _val;
    }

    public static void SetFov(float _fov)
    {
        fov = _fov;
    }

    public static bool DebugOn()
    {
        return debugStuff;
    }

    public static bool SetDebug(bool _on)
    {
        debugStuff = _on;

        return debugStuff;
    }

    /// <summary>
    /// Every volume is switched back to rendering before the table is cleared, so no chunk stays
    /// hidden. Clearing initDone makes the next Init allocate fresh buffers; the debugger object
    /// is kept.
    /// </summary>
    public static void Reset()
    {
        // clear the marker data

        initDone = false;
        // Blocks Add until the next Update re-arms it.
        initial = false;

        if (occluders != null)
        {
            lock (occluders)
            {
                foreach (KeyValuePair<Vector3i, OccluderVolume> kvp in occluders)
                {
                    kvp.Value.Enable(true);
                }
                occluders.Clear();
            }
        }
    }
    

    /// <summary>
    /// Runs once until Reset clears initDone, reusing the debugger object across resets; posCache
    /// is not created here.
    /// </summary>
    private static void Init()
    {
        if (initDone == true)
        {
            return;
        }

        pendingRemove = new List<Vector3i>();
        if (debugger == null)
            debugger = new GameObject();


        debugger.name = "ocv-debugger";

        depthBuffer = new float[depthBufferSize, depthBufferSize];
        occluders = new Dictionary<Vector3i, OccluderVolume>();

        initDone = true;
    }

    /// <summary>
    /// Out-of-range indices and empty cells both return 999999, so directions with nothing recorded
    /// hide nothing, and neighbour lookups one cell past the edge are harmless.
    /// </summary>
    public static float GetDepth(int x, int y)
    {
        Init();

        if (x >= depthBufferSize)
            return 999999f;

        if (x < 0)
            return 999999f;

        if (y >= depthBufferSize)
            return 999999f;

        if (y < 0)
            return 999999f;


        float ff = depthBuffer[x, y];

        if (ff == 0.0f)
            return 999999f;

        return ff;
    }

    /// <summary>
    /// Does nothing until initial is re-armed after a Reset. A layer at an already known position
    /// is made visible, its AABB cells merged and the volume switched on, so an added chunk does
    /// not start hidden; a new volume starts enabled without a Rendering call.
    /// </summary>
    public static void Add(ChunkGameObjectLayer _layer, string _name, Vector3i _worldPos, AABB _aabb)
    {
        if (initial == false)
            return;

        if (noOcclusion == true)
            return;

        Init();

        lock (occluders)
        {
            OccluderVolume ov;
            if (occluders.TryGetValue(_worldPos, out ov))
            {
                _layer.Rendering(true);
                if (_aabb != null)
                {
                    ov.aabb.Add(_aabb);
                }
                ov.Add(_layer);
                ov.Enable(true);
            }
            else
            {
                occluders.Add(_worldPos, new OccluderVolume(_layer, _name, _aabb));
            } 
        }
    }

    /// <summary>
    /// Turns the volume's layers back on before forgetting it, so a removed chunk is not left
    /// hidden.
    /// </summary>
    public static void Remove(Vector3i _worldPos)
    {
        if (noOcclusion == true)
            return;

        Init();

        lock (occluders)
        {
            OccluderVolume ov;
            if (occluders.TryGetValue(_worldPos, out ov))
            {
                ov.Enable(true);
                occluders.Remove(_worldPos);
            }
        }
    }

    /// <summary>
    /// Maps a direction to a depth-buffer cell: x wraps the horizontal circle in four quarter-width
    /// bands, y spans straight down to straight up. With size 64, +z gives column 32, +x gives 48,
    /// -x gives 16 and -z gives 0; y = 0 gives row 32 and y = 1 is clamped to 63.
    /// </summary>
    private static void GetIndex(Vector3 _dir, out int _ix, out int _iy)
    {
        Vector3 dir;
        dir = _dir.normalized;
        if (dir.z < 0.0f)
        {
            if (_dir.normalized.x > 0.0f)
            {
                _ix = (int)(0.75f * depthBufferSize + 0.25f * (1.0f - _dir.normalized.x) * depthBufferSize);
            }
            else
            {
                _ix = (int)(0.25f * -_dir.normalized.x * depthBufferSize);
            }
        }
        else
        {
            if (_dir.normalized.x < 0.0f)
            {
                _ix = (int)(0.25f * depthBufferSize + 0.25f * (1.0f + _dir.normalized.x) * depthBufferSize);
            }
            else
            {
                _ix = (int)(0.5f * depthBufferSize + 0.25f * (_dir.normalized.x) * depthBufferSize);
            }
        }
        // Clamping lets callers such as Update index the buffer directly.
        _ix = Mathf.Clamp(_ix, 0, depthBufferSize - 1);
        _iy = Mathf.Clamp((int)((_dir.normalized.y + 1.0f) * 0.5f * depthBufferSize), 0, depthBufferSize - 1);

    }
    /// <summary>
    /// For example SetLOD(5) stores and returns 2.
    /// </summary>
    public static int SetLOD(int _LOD)
    {
        LOD = Mathf.Clamp(_LOD, 0, 2);

        return LOD;
    }

    /// <summary>
    /// Returns true when any sample cell lies at or in front of the stored depth for its direction
    /// or a neighbouring cell, or points more than OCV_OccluderAngle away from the cached
    /// occluder's direction; Update renders the volume on true. Cells with at least 4 merges well
    /// in front of the stored depth also write their distance and position, so volumes tested
    /// earlier in a pass can hide later ones.
    /// </summary>
    private static bool HandleVolume(OccluderVolume _ov, Vector3 _worldPos)
    {
        if (_ov.aabb == null)
        {
            return true;
        }

        debugColourToggle = !debugColourToggle;
        bool canBeOccluded = false;
        
        Vector3 occludingPos = Vector3.zero;
            
            Vector3 rayOrigin = _worldPos;
            rayOrigin.x = rayOrigin.x - 8.0f; // move us so that we are in the center of the chunk!
            // Snaps y down to a multiple of 16 for non-negative heights; validPosition offsets are
            // added to this corner.
            rayOrigin.y = rayOrigin.y - rayOrigin.y % 16.0f; // bottom
            rayOrigin.z = rayOrigin.z - 8.0f;
            // Cleared per call so Update reads only an occluder found for this volume.
            currentOccluder.position = Vector3.zero;

            if (debugStuff)
            {


            // Debug only: draws the cube's four vertical edges from terrain height and its top
            // square for one second.
            int height = GameManager.Instance.World.GetHeight(Mathf.FloorToInt(rayOrigin.x), Mathf.FloorToInt(rayOrigin.z));
            Vector3 t1 = rayOrigin;
            t1.y = height;
            Vector3 t2 = rayOrigin + Vector3.up * 16.0f;

            Debug.DrawLine(t1, t2, Color.blue, 1.0f, true);


                height = GameManager.Instance.World.GetHeight(Mathf.FloorToInt(rayOrigin.x + 16.0f), Mathf.FloorToInt(rayOrigin.z));
                t1 = rayOrigin;
                t1.y = height;
                t1.x = t1.x + 16.0f;
                t2 = rayOrigin + Vector3.up * 16.0f + Vector3.right * 16.0f;

                Debug.DrawLine(t1, t2, Color.blue, 1.0f, true);


                height = GameManager.Instance.World.GetHeight(Mathf.FloorToInt(rayOrigin.x + 16.0f), Mathf.FloorToInt(rayOrigin.z + 16.0f));
                t1 = rayOrigin;
                t1.y = height;
                t1.x = t1.x + 16.0f;
                t1.z = t1.z + 16.0f;
                t2 = rayOrigin + Vector3.up * 16.0f + Vector3.right * 16.0f + Vector3.forward * 16.0f;

                Debug.DrawLine(t1, t2, Color.blue, 1.0f, true);


                height = GameManager.Instance.World.GetHeight(Mathf.FloorToInt(rayOrigin.x), Mathf.FloorToInt(rayOrigin.z + 16.0f));
                t1 = rayOrigin;
                t1.y = height;
                t1.z = t1.z + 16.0f;
                t2 = rayOrigin + Vector3.up * 16.0f + Vector3.forward * 16.0f;

                Debug.DrawLine(t1, t2, Color.blue, 1.0f, true);



                t1 = rayOrigin + Vector3.up * 16.0f;
                t2 = rayOrigin + Vector3.up * 16.0f + Vector3.right * 16.0f;

                Debug.DrawLine(t1, t2, Color.blue, 1.0f, true);


                t1 = rayOrigin + Vector3.up * 16.0f + Vector3.right * 16.0f;
                t2 = rayOrigin + Vector3.up * 16.0f + Vector3.right * 16.0f + Vector3.forward * 16.0f;

                Debug.DrawLine(t1, t2, Color.blue, 1.0f, true);


                t1 = rayOrigin + Vector3.up * 16.0f + Vector3.right * 16.0f + Vector3.forward * 16.0f;
                t2 = rayOrigin + Vector3.up * 16.0f + Vector3.forward * 16.0f;

                Debug.DrawLine(t1, t2, Color.blue, 1.0f, true);


                t1 = rayOrigin + Vector3.up * 16.0f + Vector3.forward * 16.0f;
                t2 = rayOrigin + Vector3.up * 16.0f;

                Debug.DrawLine(t1, t2, Color.blue, 1.0f, true);
            }
            
            bool blocked = false;
            int x, y;

            // canBeOccluded is not reset inside the loop, so once one cell is visible every later
            // cell takes the depth-writing branch.
            foreach(KeyValuePair<Vector3i, AABB.CoverageData> kvp in _ov.aabb.coverage)
            {
                // convert / unpack 
                Vector3 worldPos = rayOrigin + kvp.Value.validPosition;
                Vector3 direction = worldPos - mainCamera.transform.position;

                GetIndex(direction, out x, out y);
                float depth = GetDepth(x, y);

                // Example: a sample 40 units away against a stored depth of 38 passes, since 40 <=
                // 38 + 3.1.
                canBeOccluded = canBeOccluded || (direction.magnitude <= depth + depthOffset);

                // Before the occluder check, the left, right and upper neighbour cells are tried,
                // which forgives a sample sitting on a cell edge.
                if (!canBeOccluded)
                {
                    // hacky test
                    canBeOccluded = direction.magnitude < GetDepth(x - 1, y) + depthOffset;
                    canBeOccluded = canBeOccluded || direction.magnitude < GetDepth(x + 1, y) + depthOffset;
                    canBeOccluded = canBeOccluded || direction.magnitude < GetDepth(x, y + 1) + depthOffset;

                    if (!canBeOccluded)
                    {
                        // Compares the sample's direction with the direction to the position that
                        // last wrote this cell.
                        Vector3 occluderPosition = PosCache(x, y) - mainCamera.transform.position;

                        float dotproduct = Vector3.Dot(occluderPosition.normalized, direction.normalized);
                        // A dot B == A.magnitude * B.magnitude * cosangle

                        if (dotproduct < OCV_OccluderAngle)
                        {
                            canBeOccluded = true;
                        }
                        else
                        {
                            // potential occluder
                            currentOccluder.position = PosCache(x, y);
                        }
                    }
                }
                else
                {
                    // Only samples more than 3.1 units in front of the stored depth replace it;
                    // against an empty cell's 999999 any sample qualifies.
                    if (direction.magnitude < depth - 3.1f)
                    {
                        // its only valid if we count 4
                        AABB.CoverageData cov = kvp.Value;

                        // count 4 means five samples fell in this cell, so a sparsely covered cell
                        // does not become an occluder.
                        if (cov.count >= 4)
                        {

                            if (debugStuff)
                            {
                                Debug.DrawLine(rayOrigin + kvp.Value.validPosition, rayOrigin + kvp.Value.validPosition - direction.normalized * 5.0f , Color.yellow, 1.0f, true);
                            }
                            // we are closer to the occluder, set it
                            depthBuffer[x, y] = direction.magnitude;
                            // Records the world point so later volumes can compare directions
                            // against it.
                            SetPosCache(x, y, rayOrigin + kvp.Value.validPosition);
                        }
                    }
                }
                    // Any one visible sample makes the whole volume report visible.
                    blocked = blocked || canBeOccluded;
            }

            return blocked;
    }
    /// <summary>
    /// Allocates the cache on first use and ignores out-of-range indices.
    /// </summary>
    private static void SetPosCache(int x, int y, Vector3 _pos)
    {
        if (posCache == null)
        {
            posCache = new PositionStore[depthBufferSize, depthBufferSize];
        }

        if (x < 0 || y < 0)
            return;

        if (x >= OcclusionManager.depthBufferSize || y >= OcclusionManager.depthBufferSize)
            return;

        posCache[x, y].position = _pos;
    }
    /// <summary>
    /// Returns zero for out-of-range indices, unset cells, and on the first call, which allocates
    /// the cache.
    /// </summary>
    private static Vector3 PosCache(int x, int y)
    {
        if (posCache == null)
        {
            posCache = new PositionStore[depthBufferSize, depthBufferSize];
            return Vector3.zero;
        }

        if (x < 0 || y < 0)
            return Vector3.zero;

        if (x >= OcclusionManager.depthBufferSize || y >= OcclusionManager.depthBufferSize)
            return Vector3.zero;

        return posCache[x, y].position;
    }

    /// <summary>
    /// Falls back to Camera.main and keeps it once found; returns false while no camera exists.
    /// </summary>
    private static bool CheckValidity()
    {

        if (mainCamera == null)
        {
            mainCamera = Camera.main;
        }

        return mainCamera != null;
    }

    /// <summary>
    /// Returns early without a world, a local player, or a live player. Visibility is recomputed
    /// only when the camera moved or turned past its thresholds, or on every call in debug mode.
    /// </summary>
    public static void Update()
    {
        if (GameManager.Instance == null)
            return;

        if (GameManager.Instance.World == null)
            return;

        if (GameManager.Instance.World.GetLocalPlayer() == null)
            return;

        if (GameManager.Instance.World.GetLocalPlayer().IsDead())
            return;

        // The first call after Reset is spent re-arming initial.
        if (initial == false)
        {
            initial = true;
            return;
        }

        if (noOcclusion == true)
            return;

        if (isEnabled == false)
            return;


        if (CheckValidity() == false)
            return;
    
          // FOV debugging
        if (debugStuff)
        {


            // Debug only: draws the camera's view corners for one frame.
            Debug.DrawLine(mainCamera.transform.position, mainCamera.transform.position + mainCamera.transform.forward * 5.0f +
                Vector3.left * 5.0f + Vector3.down * 5.0f, Color.magenta, Time.deltaTime, false);

            Debug.DrawLine(mainCamera.transform.position, mainCamera.transform.position + mainCamera.transform.forward * 5.0f +
                Vector3.right * 5.0f + Vector3.down * 5.0f, Color.magenta, Time.deltaTime, false);

            Debug.DrawLine(mainCamera.transform.position, mainCamera.transform.position + mainCamera.transform.forward * 5.0f +
                Vector3.left * 5.0f + Vector3.up * 5.0f, Color.magenta, Time.deltaTime, false);

            Debug.DrawLine(mainCamera.transform.position, mainCamera.transform.position + mainCamera.transform.forward * 5.0f +
                Vector3.right * 5.0f + Vector3.up * 5.0f, Color.magenta, Time.deltaTime, false);

            Debug.DrawLine(mainCamera.transform.position, mainCamera.transform.position + mainCamera.transform.forward * 7.0f, Color.magenta, Time.deltaTime, false);
        }



        bool positionUpdate = false;


        // as long as we more than 0.5 units, its ok to update, and thus we check if this has moved
        if (Mathf.Abs(mainCamera.transform.position.x - lastCameraPosition.x) > 0.5f ||
            Mathf.Abs(mainCamera.transform.position.y - lastCameraPosition.y) > 0.5f ||
            Mathf.Abs(mainCamera.transform.position.z - lastCameraPosition.z) > 0.5f)
        {
            lastCameraPosition = mainCamera.transform.position; // dont overwrite stored orientation
            positionUpdate = true;
        }

        // Dot product of old and new forward; both are unit vectors, so this is the cosine of the
        // turn.
        float dp = lastCameraForward.x * mainCamera.transform.forward.x + 
            lastCameraForward.y * mainCamera.transform.forward.y + 
            lastCameraForward.z * mainCamera.transform.forward.z;

        bool orientationUpdate = dp < OCV_UpdateCamAngle;

        if (orientationUpdate)
        {
            lastCameraForward = mainCamera.transform.forward;
        }

        if (debugStuff)
        {
            positionUpdate = true;
            orientationUpdate = true;
        }


        bool updateRequired = positionUpdate || orientationUpdate;

        // From here both flags hold the same value, so a turn alone also clears the depth buffer
        // and a move alone also re-tests volumes outside the close range.
        positionUpdate = updateRequired;
        orientationUpdate = updateRequired;

        if (updateRequired)
        {
            Init();

            if (positionUpdate)
            {
                // depth clean
                Array.Clear(depthBuffer, 0, depthBuffer.Length);
            }


            // reset occluder position
            currentOccluder.position = Vector3.zero;

            // Seeds the buffer with the six chunks 16 units below the camera, at x offsets of -16
            // and 16 and z offsets of -16, 0 and 16, giving nearby directions a real depth before
            // volumes are tested.
            Vector3i pos = new Vector3i(mainCamera.transform.position);
            // pre-cache chunks behind the player in order to alleviate occlusion artifacts
            int extra = -1;
            for (int x = -1; x <= 1; x++)
            {
                if (x == 0)
                    continue;

                for (int y = -1; y <= 1; y++)
                {
                    int cx = x * 16;
                    int cy = extra * 16;
                    int cz = y * 16;
                    IChunk chunk = GameManager.Instance.World.GetChunkFromWorldPos(pos + new Vector3i(cx, cy, cz));
                    if (chunk == null)
                        continue;
                     
                    // insert depth
                    Vector3i wp = chunk.GetWorldPos();
                    Vector3 dd = wp.ToVector3() - mainCamera.transform.position;
                    int xx, yy;

                    GetIndex(dd, out xx, out yy);
                    // GetIndex clamps, so this write needs no bounds check.
                    depthBuffer[xx, yy] = dd.magnitude;
                    SetPosCache(xx, yy, chunk.GetWorldPos().ToVector3());
                }
            }

            lock (occluders)
            {

                Vector3 debugA = Vector3.zero;
                Vector3 debugB = Vector3.zero;

                // Cleared each pass, since the list lives across calls.
                pendingRemove.Clear();

                foreach (KeyValuePair<Vector3i, OccluderVolume> kvp in occluders)
                {
                    // teeny volumes are ignored
                    if (kvp.Value.Count() < 1)
                        continue;

                    Vector3 pss;
                    pss.x = kvp.Key.x;
                    pss.y = kvp.Key.y;
                    pss.z = kvp.Key.z;

                    Vector3 dir;
                    dir.x = pss.x - mainCamera.transform.position.x;
                    dir.y = pss.y - mainCamera.transform.position.y;
                    dir.z = pss.z - mainCamera.transform.position.z;

                    // Volumes removed here are switched back to rendering and dropped from tracking.
                    if (dir.magnitude > 285f) // fog limit
                    {
                        kvp.Value.Enable(true);
                        pendingRemove.Add(kvp.Key);
                        continue;
                    }

                    // Close volumes are set rendering; HandleVolume's result is ignored here, and
                    // the call only writes their samples into the buffer. Dictionary order decides
                    // whether a close volume writes before or after a far one is tested.
                    if (dir.magnitude < OCV_CloseRange)
                    {
                        HandleVolume(kvp.Value, pss);
                        // Enable(true) on an already rendering volume returns true, so only a
                        // volume whose state changed and has no live layer is dropped.
                        if (kvp.Value.Enable(true) == false)
                        {
                            pendingRemove.Add(kvp.Key);
                        }
                    }
                    else
                    {
                        // angle check
                        bool inAngle = Vector3.Dot(dir.normalized, mainCamera.transform.forward) >= fov;

                        if (inAngle == false)
                        {
                            // Out-of-cone volumes are hidden only on a turn, without any depth
                            // test.
                            if (orientationUpdate)
                            {
                                if (kvp.Value.Enable(false) == false)
                                {
                                    pendingRemove.Add(kvp.Key);
                                }
                            }
                        }
                        else
                        {

                            if (positionUpdate == false)
                            {
                                if (kvp.Value.Enable(true) == false)
                                {
                                    pendingRemove.Add(kvp.Key);
                                }
                            }
                            else
                            {
                                inAngle = HandleVolume(kvp.Value, pss);

                                // Shown if HandleVolume found a visible sample or recorded no
                                // occluder for this volume; otherwise hidden.
                                if (inAngle || currentOccluder.position.magnitude == 0.0f)
                                {
                                    if (kvp.Value.Enable(true) == false)
                                    {
                                        pendingRemove.Add(kvp.Key);
                                    }
                                }
                                else
                                {
                                    // Debug only: a white line from the hidden volume to its
                                    // occluder.
                                    if (debugStuff)
                                    {
                                        debugA.x = pss.x;
                                        debugA.y = pss.y;
                                        debugA.z = pss.z;

                                        debugB.x = currentOccluder.position.x;
                                        debugB.y = currentOccluder.position.y;
                                        debugB.z = currentOccluder.position.z;

                                        Debug.DrawLine(debugA, debugB, Color.white, 1.0f, false);
                                    }


                                    if (kvp.Value.Enable(false) == false)
                                    {
                                        pendingRemove.Add(kvp.Key);
                                    }

                                }
                            }
                        }

                    }
                }

                // Removal runs after the loop, still under the lock.
                foreach (Vector3i key in pendingRemove)
                {
                    occluders.Remove(key);
                }
            }
        }

    }

}
