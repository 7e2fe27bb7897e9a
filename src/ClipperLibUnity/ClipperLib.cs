/*
 * Enums naming polygon clip operations, edge direction and edge side.
 */
namespace ClipperLibUnity
{
    public enum ClipType { ctIntersection, ctUnion, ctDifference, ctXor };

    enum Direction { dRightToLeft, dLeftToRight };
    enum EdgeSide { esLeft = 0, esRight = 1 };
}
