/*
 * Holds a Vector3's three components as serializable fields. The constructor and property convert
 * to and from Unity's Vector3.
 */
using UnityEngine;



[System.Serializable]
public struct BellariaVector3 {
  public float x;
  public float y;
  public float z;
  public BellariaVector3(Vector3 vector) {
    this.x = vector.x;
    this.y = vector.y;
    this.z = vector.z;
  }

  public Vector3 Vector3 {
    get { return new Vector3(x, y, z); }
    set {
      this.x = value.x;
      this.y = value.y;
      this.z = value.z;
    }
  }
}
