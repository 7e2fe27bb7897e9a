/*
 * Holds a width and height pair with exact and approximate comparison helpers.
 */
using UnityEngine;

[System.Serializable]
public struct Size {

    public Size(float _width = 0, float _height = 0) {
        width = _width;
        height = _height;
    }

    public float width;
    public float height;

    public static readonly Size Zero = new Size(0, 0);      

    public static bool IsCloseTo(Size size1, Size size2) {
        // Mathf.Approximately tolerates tiny float differences, so sizes produced by different
        // arithmetic can still match.
        if (Mathf.Approximately(size1.width, size2.width) && Mathf.Approximately(size1.height, size2.height)) {
            return true;

        }
        return false;
    }

    public static bool Equals(Size size1, Size size2) {
        // float.Equals treats NaN as equal to NaN, unlike the == operator below, so the two can
        // disagree for NaN sizes.
        return size1.width.Equals(size2.width) && size1.height.Equals(size2.height);
    }

    public override bool Equals(object o) {
        if (o == null || !(o is Size)) {
            return false;
        }
        else {
            Size sizeValue = (Size)o;
            return Equals(this, sizeValue);
        }
    }

    public bool Equals(Size value) {
        return Equals(this, value);
    }

    // If a class overrides Equals(object), it should override Object.GetHashCode
    public override int GetHashCode() {
        // XOR makes swapped sizes such as (1, 2) and (2, 1) hash alike.
        return width.GetHashCode() ^ height.GetHashCode();
    }

    public static bool operator ==(Size size1, Size size2) {
        return size1.width == (size2.width) && size1.height == (size2.height);
    }

    public static bool operator !=(Size size1, Size size2) {
        return !(size1 == size2);
    }
}
