/*
 * Keeps two end transforms and a LineRenderer. DrawRope builds a position array sized by the
 * segment-count setting, writes the two end positions into it and hands it to the renderer.
 * SetEnds can swap the ends at runtime, and OnValidate fills a missing renderer from the same
 * object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CalveDex.Weapons
{
    [DisallowMultipleComponent]
    public class ArmchakuRope : MonoBehaviour
    {
        [SerializeField]
        [Header("Local Dependencies")]
        private Transform _endTransformA;
        [SerializeField]
        private Transform _endTransformB;
        [SerializeField]
        private LineRenderer _lineRenderer;
        [SerializeField]
        [Header("Settings")]
        private int _ropeSegmentsCount = 8;
        [SerializeField]
        private float _ropeSegmentLength = 0.1f;
        private readonly List<RopeSegment> _ropeSegments = new List<RopeSegment>();
        public void SetEnds(Transform endTransformA, Transform endTransformB)
        {
            _endTransformA = endTransformA;
            _endTransformB = endTransformB;
        }
        private void Start()
        {
        }
        /// <summary>
        /// _ropeSegmentsCount must be at least 2, or writing index 1 throws. The renderer's
        /// positionCount is set to the array length before SetPositions, so the two agree.
        /// </summary>
        private void DrawRope()
        {
            Vector3[] ropePositions = new Vector3[_ropeSegmentsCount];

            ropePositions[0] = _endTransformA.position;
            ropePositions[1] = _endTransformB.position;

            _lineRenderer.positionCount = ropePositions.Length;
            _lineRenderer.SetPositions(ropePositions);
        }
        private void OnValidate()
        {
            if (_lineRenderer == null)
            {
                _lineRenderer = GetComponent<LineRenderer>();
            }
        }
        /// <summary>
        /// Current and previous position of one point. The constructor sets both to the same point,
        /// so their difference starts at zero.
        /// </summary>
        private struct RopeSegment
        {
            public Vector3 PositionNow;
            public Vector3 PositionOld;

            public RopeSegment(in Vector3 position)
            {
                PositionNow = position;
                PositionOld = position;
            }
        }
    }
}
