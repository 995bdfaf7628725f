/*
 * Holds the eight compass directions used by rail parts, the direction helpers, and a prefab table
 * with three prefabs per direction. Directions step by 45 degrees in enum order, and turns wrap
 * around modulo 8. The prefab index for direction d is d*3+1 for the straight piece, with the left
 * piece just before it and the right piece just after it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Interactable
{
    public class RailroadBuilder : MonoBehaviour
    {
        [SerializeField]
        public Direction StartDirection;

        [SerializeField]
        private List<Transform> RoadPiecePrefabs = new List<Transform>();

        [SerializeField]
        public float coefX = 1;

        public enum Direction
        {
            E_LEFT = 0,
            E_LEFT_UP = 1,
            E_UP = 2,
            E_RIGHT_UP = 3,
            E_RIGHT = 4,
            E_RIGHT_DOWN = 5,
            E_DOWN = 6,
            E_LEFT_DOWN = 7,
        }

        public static float GetAngle(Direction d)
        {
            // For example, E_RIGHT_UP (3) gives 135 degrees and E_LEFT_DOWN (7) gives 315.
            return (int)d * 45;
        }

        public static bool IsVertical(Direction d)
        {
            return d == Direction.E_UP || d == Direction.E_DOWN;
        }

        public static bool IsHorizontal(Direction d)
        {
            return d == Direction.E_LEFT || d == Direction.E_RIGHT;
        }

        public static Direction GetLeftTurn(Direction d)
        {
            // Adding 7 and wrapping by 8 steps one place back, so E_LEFT (0) turns to E_LEFT_DOWN
            // (7).
            var result =(Direction)((int) d + 7);
            if ((int) result > 7)
                result = (Direction)((int)result - 8);
            return result;
        }

        public static Direction GetRightTurn(Direction d)
        {
            var result = (Direction)((int)d + 1);
            // Adding 1 with the same wrap steps one place forward, so E_LEFT_DOWN (7) turns to
            // E_LEFT (0).
            if ((int)result > 7)
                result = (Direction)((int)result - 8);
            return result;
        }

        public Transform GetPrefabPieceToLeft(Direction d)
        {
            return RoadPiecePrefabs[DirectionToRoadPieceIndex(d) - 1];
        }
        public Transform GetPrefabPieceToRight(Direction d)
        {
            return RoadPiecePrefabs[DirectionToRoadPieceIndex(d) + 1];
        }
        public Transform GetPrefabPiece(Direction d)
        {
            return RoadPiecePrefabs[DirectionToRoadPieceIndex(d)];
        }

        private int DirectionToRoadPieceIndex(Direction d)
        {
            // For example, E_UP (2) maps to index 7, with the left piece at 6 and the right piece
            // at 8. Covering all eight directions needs 24 prefabs.
            return (int)d * 3 + 1;
        }
    }
}
