/*
 * Stores a Unity quaternion's four components as plain serializable fields. The constructor and
 * property copy values in, and the getter builds a new Quaternion.
 */
using UnityEngine;

[System.Serializable]
public struct BellariaQuaternion {
  public float x;
  public float y;
  public float z;
  public float w;
  public BellariaQuaternion(Quaternion quaternion) {
    this.x = quaternion.x;
    this.y = quaternion.y;
    this.z = quaternion.z;
    this.w = quaternion.w;
  }

  public Quaternion Quaternion {
    get { return new Quaternion(x, y, z, w); }
    set {
      this.x = value.x;
      this.y = value.y;
      this.z = value.z;
      this.w = value.w;
    }
  }
}
