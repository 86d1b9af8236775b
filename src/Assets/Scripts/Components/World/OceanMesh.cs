/*
 * Generates and animates a low-poly ocean surface. Build lays out a staggered grid of vertex
 * points with random heights and bob speeds, and RenderVertices turns them into a mesh where each
 * triangle has its own three vertices. Animate runs once per frame. It accumulates FlowOffset from
 * the world velocity and shifts the grid left by whole columns, regenerating the right edge. It
 * then lets WaveManager spawn and move waves, bobs each point between 0 and VertexHeight, samples
 * the wave offsets and re-renders. Build must run before Animate, because Animate reads
 * VertexPoints by index and computes its grid counts only once.
 */
using WelmeVex.Components.Managers;
using WelmeVex.Components.Pooling;
using WelmeVex.Helpers;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace WelmeVex.Components.World
{
    public class OceanMesh : Poolable
    {
        #region Properties
        public bool AutoBuild;
        public Config.OceanMeshConfig Config;
        public MeshRenderer MeshRenderer;
        public MeshFilter MeshFilter;
        /// <summary>
        /// Sub-column scroll distance built up from the world velocity. Animate trims it back to
        /// the leftover fraction after each column shift, and WaveManager adds it when converting
        /// between ocean-relative and absolute positions.
        /// </summary>
        public Vector3 FlowOffset { get; private set; }
        #endregion

        #region Protected Properties
        protected Mesh Mesh;
        /// <summary>
        /// One entry per grid point, ordered row by row in increasing z and, within a row, in
        /// increasing x. The capacities only preallocate.
        /// </summary>
        protected List<OceanVertexPoint> VertexPoints = new List<OceanVertexPoint>(10000);
        /// <summary>
        /// Vertices holds three unshared entries per triangle and is rebuilt on every render.
        /// Triangles is filled once and reused for as long as it stays non-empty.
        /// </summary>
        protected List<Vector3> Vertices = new List<Vector3>(10000);
        protected List<int> Triangles = new List<int>(10000);
        static string MaterialOpacity = "_Opacity";
        static int[] EventTypes = new int[] { };
        #endregion

        #region SubscribeEvents()
        public override void SubscribeEvents()
        {
            LocalEventManager.Subscribe(this, EventTypes);
        }
        #endregion

        #region OnEvent()
        public override void OnEvent(int eventName, object data)
        {
        }
        #endregion

        #region Methods
        /// <summary>
        /// Writes to sharedMaterial, so the change reaches every renderer that shares this
        /// material, not only this one.
        /// </summary>
        public void SetOpacity(float opacity)
        {
            MeshRenderer.sharedMaterial.SetFloat(MaterialOpacity, opacity);
        }

        public float GetOpacity()
        {
            return MeshRenderer.sharedMaterial.GetFloat(MaterialOpacity);
        }
        #endregion

        #region Unity Methods
        protected override void Awake()
        {
            base.Awake();
            if (AutoBuild)
            {
                Build();
                // Clears any coroutine already running so that only one Animate loop updates the
                // points.
                StopAllCoroutines();
                StartCoroutine(Animate());
            }
        }

        public override void Deactivate()
        {
            // Stops Animate before the base deactivation, so the loop no longer updates the mesh
            // once the object is deactivated.
            StopAllCoroutines();
            base.Deactivate();
        }
        #endregion

        #region Core Methods
        public void Build()
        {
            VertexPoints.Clear();
            Vertices.Clear();
            Triangles.Clear();

            // Grid corner at (-Size.x/2, 0, -Size.z/2), so the points span roughly -Size/2 to
            // +Size/2 in x and z around the object.
            Vector3 origin = -0.5f * Config.Size.x * Vector3.right + -0.5f * Config.Size.z * Vector3.forward;

            // Counts are rounded: Size.x 10 with spacing 1 gives xCount 10. RenderVertices and
            // Animate recompute them with the same formulas, so all three rely on Config staying
            // unchanged after Build.
            int xCount = Mathf.RoundToInt(Config.Size.x / Config.VertexSpacing.x);
            int zCount = Mathf.RoundToInt(Config.Size.z / Config.VertexSpacing.z);

            for (int zIndex = 0; zIndex < zCount; zIndex++)
            {
                // Odd rows carry one extra point and sit half a spacing further left, forming a
                // staggered lattice. With xCount 10 and spacing 1, row 0 has x offsets 0..9 from
                // origin and row 1 has -0.5..9.5.
                int vertexCount = xCount + zIndex % 2;
                for (int xIndex = 0; xIndex < vertexCount; xIndex++)
                {
                    // Height is random in [0, VertexHeight]. Velocity has a random sign and a
                    // magnitude in [MinVelocity, MaxVelocity], and Animate uses it to bob the
                    // point vertically.
                    VertexPoints.Add(new OceanVertexPoint
                    {
                        Point = origin + new Vector3(xIndex * Config.VertexSpacing.x - 0.5f * Config.VertexSpacing.x * (zIndex % 2), Config.VertexHeight * Random.value, zIndex * Config.VertexSpacing.z),
                        Velocity = (Random.value > 0.5f ? 1f : -1f) * Random.Range(Config.MinVelocity, Config.MaxVelocity)
                    });
                }
            }

            // Emptying Triangles makes RenderVertices rebuild the index list for the new grid.
            Triangles.Clear();
            RenderVertices();
        }

        private void RenderVertices()
        {
            // The index layout depends only on the grid counts. It is built on the first render
            // after Build and reused on later frames, where only vertex positions change.
            bool buildTriangles = Triangles.Count == 0;

            int xCount = Mathf.RoundToInt(Config.Size.x / Config.VertexSpacing.x);
            int zCount = Mathf.RoundToInt(Config.Size.z / Config.VertexSpacing.z);

            int indexOffset = 0;

            Vertices.Clear();
            for (int zIndex = 0; zIndex < zCount; zIndex++)
            {
                int vertexCount = xCount + zIndex % 2;
                for (int xIndex = 0; xIndex < vertexCount; xIndex++)
                {
                    // The last row has no row beyond it, so it only serves as the far edge of
                    // triangles started by the row before.
                    if (zIndex < zCount - 1)
                    {
                        // An even row is followed by a longer odd row, so next-row index xIndex
                        // lies half a spacing left of this point and xIndex + 1 half a spacing
                        // right.
                        if (zIndex % 2 == 0)
                        {
                            Vertices.Add(VertexPoints[indexOffset + xIndex].AbsolutePoint);
                            Vertices.Add(VertexPoints[indexOffset + vertexCount + xIndex + 1].AbsolutePoint);
                            Vertices.Add(VertexPoints[indexOffset + vertexCount + xIndex].AbsolutePoint);
                            if (buildTriangles)
                            {
                                // Indices are appended in the reverse of the order the three
                                // vertices were added, which fixes the winding Unity uses for the
                                // front face. Each non-final row yields 2*xCount - 1 triangles.
                                Triangles.Add(Vertices.Count - 1);
                                Triangles.Add(Vertices.Count - 2);
                                Triangles.Add(Vertices.Count - 3);
                            }

                            if (xIndex < vertexCount - 1)
                            {
                                Vertices.Add(VertexPoints[indexOffset + xIndex].AbsolutePoint);
                                Vertices.Add(VertexPoints[indexOffset + xIndex + 1].AbsolutePoint);
                                Vertices.Add(VertexPoints[indexOffset + vertexCount + xIndex + 1].AbsolutePoint);
                                if (buildTriangles)
                                {
                                    Triangles.Add(Vertices.Count - 1);
                                    Triangles.Add(Vertices.Count - 2);
                                    Triangles.Add(Vertices.Count - 3);
                                }
                            }
                        }
                        else if (xIndex < vertexCount - 1)
                        {
                            // An odd row is followed by a shorter even row, so next-row index
                            // xIndex lies half a spacing right of this point and xIndex - 1 half a
                            // spacing left.
                            Vertices.Add(VertexPoints[indexOffset + xIndex].AbsolutePoint);
                            Vertices.Add(VertexPoints[indexOffset + xIndex + 1].AbsolutePoint);
                            Vertices.Add(VertexPoints[indexOffset + vertexCount + xIndex].AbsolutePoint);
                            if (buildTriangles)
                            {
                                Triangles.Add(Vertices.Count - 1);
                                Triangles.Add(Vertices.Count - 2);
                                Triangles.Add(Vertices.Count - 3);
                            }

                            // The first point of an odd row has no next-row point to its left, so
                            // only one triangle starts there.
                            if (xIndex > 0)
                            {
                                Vertices.Add(VertexPoints[indexOffset + xIndex].AbsolutePoint);
                                Vertices.Add(VertexPoints[indexOffset + vertexCount + xIndex].AbsolutePoint);
                                Vertices.Add(VertexPoints[indexOffset + vertexCount + xIndex - 1].AbsolutePoint);
                                if (buildTriangles)
                                {
                                    Triangles.Add(Vertices.Count - 1);
                                    Triangles.Add(Vertices.Count - 2);
                                    Triangles.Add(Vertices.Count - 3);
                                }
                            }
                        }
                    }
                }
                // Moves to the first point of the next row in VertexPoints.
                indexOffset += vertexCount;
            }

            // The mesh is created on the first render and assigned to the MeshFilter once. Later
            // renders overwrite its data in place.
            if (Mesh == null)
            {
                Mesh = new Mesh();
                MeshFilter.mesh = Mesh;
            }

            // Bounds are set directly to a box of Config.Size around the object's position rather
            // than derived from the vertices.
            Mesh.bounds = new Bounds(transform.position, Config.Size);

            Mesh.SetVertices(Vertices);
            Mesh.SetTriangles(Triangles, 0);
            // No vertex is shared between triangles, so the recalculated normals are per face.
            Mesh.RecalculateNormals();
        }
        #endregion

        #region Coroutines
        private IEnumerator Animate()
        {
            int xCount = Mathf.RoundToInt(Config.Size.x / Config.VertexSpacing.x);
            int zCount = Mathf.RoundToInt(Config.Size.z / Config.VertexSpacing.z);

            int indexOffset = 0;
            while (true)
            {
                FlowOffset += WorldManager.Instance.WorldVelocity * Time.deltaTime * Vector3.right;

                float flowOffset = Mathf.Abs(FlowOffset.x);
                // Once the scroll exceeds FlowResetDistance, it is converted into whole-column
                // shifts. Example with spacing 2 and FlowOffset.x -5.3: step 2, flowDistance 4,
                // residual 4 - 5.3 = -1.3, so points move two columns and FlowOffset becomes
                // (-1.3, 0, 0).
                if (flowOffset > Config.FlowResetDistance)
                {
                    int stepFlowOffset = Mathf.FloorToInt(flowOffset / Config.VertexSpacing.x);
                    float flowDistance = (float)stepFlowOffset * Config.VertexSpacing.x;
                    float flowResidual = flowDistance - flowOffset;

                    Vector3 origin = -0.5f * Config.Size.x * Vector3.right + -0.5f * Config.Size.z * Vector3.forward;

                    indexOffset = 0;
                    for (int zIndex = 0; zIndex < zCount; zIndex++)
                    {
                        int vertexCount = xCount + zIndex % 2;
                        for (int xIndex = 0; xIndex < vertexCount; xIndex++)
                        {
                            // Each point copies the state of the point step columns to its right,
                            // moved left by flowDistance. Ascending xIndex reads each source
                            // before it is overwritten. Columns without a source are regenerated
                            // as in Build, and because the test uses xCount, odd rows regenerate
                            // one more column than step.
                            if (xIndex < xCount - stepFlowOffset)
                            {
                                VertexPoints[indexOffset + xIndex].Point = VertexPoints[indexOffset + xIndex + stepFlowOffset].Point - flowDistance * Vector3.right;
                                VertexPoints[indexOffset + xIndex].WaveOffset = VertexPoints[indexOffset + xIndex + stepFlowOffset].WaveOffset;
                                VertexPoints[indexOffset + xIndex].Velocity = VertexPoints[indexOffset + xIndex + stepFlowOffset].Velocity;
                            }
                            else
                            {
                                VertexPoints[indexOffset + xIndex].Point = origin + new Vector3(xIndex * Config.VertexSpacing.x - 0.5f * Config.VertexSpacing.x * (zIndex % 2), Config.VertexHeight * Random.value, zIndex * Config.VertexSpacing.z);
                                VertexPoints[indexOffset + xIndex].WaveOffset = Vector3.zero;
                                VertexPoints[indexOffset + xIndex].Velocity = (Random.value > 0.5f ? 1f : -1f) * Random.Range(Config.MinVelocity, Config.MaxVelocity);
                            }
                        }
                        indexOffset += vertexCount;
                    }

                    // Keeping the residual preserves the sub-column part of the scroll across the
                    // shift.
                    FlowOffset = flowResidual * Vector3.right;
                    // Waves move by the same distance so that they stay over the same vertices
                    // after the shift.
                    WaveManager.Instance.OffsetWaves(flowDistance * Vector3.left);
                }

                // Waves are spawned, flattened and moved before the vertices sample them, so this
                // frame's render reflects this frame's waves.
                WaveManager.Instance.ProcessWaves(Time.deltaTime);

                indexOffset = 0;
                for (int zIndex = 0; zIndex < zCount; zIndex++)
                {
                    int vertexCount = xCount + zIndex % 2;
                    for (int xIndex = 0; xIndex < vertexCount; xIndex++)
                    {
                        // OceanVertexPoint is a reference type, since its fields are assigned
                        // through the list indexer above, so changes made through point are stored
                        // in the list.
                        OceanVertexPoint point = VertexPoints[indexOffset + xIndex];
                        // Each point bobs vertically at its own speed. When it crosses 0 or
                        // VertexHeight, it is clamped back and given a new random speed pointing
                        // back into range.
                        point.Point = point.Point + point.Velocity * Time.deltaTime * Vector3.up;

                        if (point.Point.y < 0f)
                        {
                            point.Point = point.Point.Y(0f);
                            point.Velocity = Random.Range(Config.MinVelocity, Config.MaxVelocity);
                        }
                        else if (point.Point.y > Config.VertexHeight)
                        {
                            point.Point = point.Point.Y(Config.VertexHeight);
                            point.Velocity = -Random.Range(Config.MinVelocity, Config.MaxVelocity);
                        }

                        // The wave offset is sampled at the point's ocean-relative position, and
                        // the current FlowOffset is stored on every point for rendering.
                        point.WaveOffset = WaveManager.Instance.GetWaveOffsetAtPosition(point.Point);
                        point.FlowOffset = FlowOffset;
                    }
                    indexOffset += vertexCount;
                }

                RenderVertices();

                // Yields once per frame. The loop ends only through StopAllCoroutines in
                // Deactivate or Awake.
                yield return null;
            }
        }
        #endregion
    }
}
