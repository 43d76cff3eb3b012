/*
 * Describes one selectable block in the track editor. The GameObject's name is parsed as a block
 * number, and that number with the Type category picks a price from the per-category price tables
 * in Constants. The first child holds the visible model: setRotate turns it in quarter steps about
 * its local Z axis, and GetQuaternionRotation reads that rotation back. The rotation index and the
 * footprint size are stored here and read back through plain getters.
 */
using UnityEngine;
using UnityEngine.UI;
using static RaceCentral.Enums;

using Random = UnityEngine.Random;

namespace RaceCentral.Trackeditor
{
    public class TrackEditor_selectBlockControl : MonoBehaviour
    {
        /// <summary>
        /// Quarter-turn index; setRotate maps 0, 1, 2 and 3 to 0, 90, 180 and 270 degrees.
        /// </summary>
        public int rotate_value = 0;
        public Image SelectBorder;
        /// <summary>
        /// Two-element footprint. setSize stores the caller's array reference without copying it,
        /// so later changes to that array show here.
        /// </summary>
        public int[] size = new int[2];

        public Quaternion GetQuaternionRotation
        {
            get
            {
                // With no child, this logs a message and returns a quaternion whose four
                // components are all zero, which is not the identity rotation.
                if (transform.childCount > 0)
                {
                    return transform.GetChild(0).localRotation;
                }
                else
                {
                    Debug.Log("Can't find child object!");
                    return new Quaternion(0, 0, 0, 0);
                }
            }
        }

        public Enums.TrackBlockCategory Type;

        [HideInInspector]
        public int Blocknum
        {
            get
            {
                int parsed;

                // A name that does not parse as an integer gives block number 0.
                if (int.TryParse(this.name, out parsed))
                {
                    return parsed;
                }

                return 0;
            }
        }

        public int price
        {
            get
            {
                // Blocknum indexes the category's price array directly, so a number past its end
                // throws IndexOutOfRangeException; any category not listed here costs 0.
                if (Type == TrackBlockCategory.Asphalt)
                {
                    return Constants.AsphaltBlockPrice[Blocknum];
                }
                else if (Type == TrackBlockCategory.Gravel)
                {
                    return Constants.GravelBlockPrice[Blocknum];
                }
                else if (Type == TrackBlockCategory.Graveyard)
                {
                    return Constants.GraveyardBlockPrice[Blocknum];
                }
                else if (Type == TrackBlockCategory.Winter)
                {
                    return Constants.WinterBlockPrice[Blocknum];
                }
                else if (Type == TrackBlockCategory.Decoration)
                {
                    return Constants.DecorationBlockPrice[Blocknum];
                }

                return 0;
            }
        }

        void Start()
        {
        }

        public int getRotate()
        {
            return rotate_value;
        }

        public void setRotate(int paramRotate)
        {
            // The index is stored even when there is no child to turn. Only Z changes, and X and Y
            // Euler angles are kept. For example, setRotate(3) sets Z to 270, while an
            // out-of-range value such as 5 is stored as 5 but shows Z of 0.
            rotate_value = paramRotate;
            if (transform.childCount > 0)
            {
                if (rotate_value == 0)
                {
                    transform.GetChild(0).localEulerAngles = new Vector3(transform.GetChild(0).localEulerAngles.x, transform.GetChild(0).localEulerAngles.y, 0f);
                }
                else if (rotate_value == 1)
                {
                    transform.GetChild(0).localEulerAngles = new Vector3(transform.GetChild(0).localEulerAngles.x, transform.GetChild(0).localEulerAngles.y, 90f);
                }
                else if (rotate_value == 2)
                {
                    transform.GetChild(0).localEulerAngles = new Vector3(transform.GetChild(0).localEulerAngles.x, transform.GetChild(0).localEulerAngles.y, 180f);
                }
                else if (rotate_value == 3)
                {
                    transform.GetChild(0).localEulerAngles = new Vector3(transform.GetChild(0).localEulerAngles.x, transform.GetChild(0).localEulerAngles.y, 270f);
                }
                else
                {
                    transform.GetChild(0).localEulerAngles = new Vector3(transform.GetChild(0).localEulerAngles.x, transform.GetChild(0).localEulerAngles.y, 0);
                }
            }
        }

        public int[] getSize()
        {
            return size;
        }

        public void setSize(int[] paramSize)
        {
            size = paramSize;
        }
    }
}
