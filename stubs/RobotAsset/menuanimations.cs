// Stand-in for the robot-customisation asset's animation menu script (menuanimations, global namespace): keeps which
// weapon the robot holds.
using UnityEngine;

public class menuanimations : MonoBehaviour
{
    public int weapon;

    public void increaseweapon() => weapon++;

    public void setweapon(int index) => weapon = index;
}
