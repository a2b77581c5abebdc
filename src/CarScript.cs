using UnityEngine;

public class CarScript : MonoBehaviour
{
    // A ball that sticks to the car rides on this object.
    public GameObject car;
}
