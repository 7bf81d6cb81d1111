// Stand-in for the robot-customisation asset's body menu script (menubody, global namespace): keeps which head, arms,
// body, legs and base material are chosen (six variants of each, as the part objects ActorCreatorR holds: A, B, H, L,
// S, W), whether the face is switched and the wings shown. Garms holds the arm objects; the one chosen is shown.
using UnityEngine;

public class menubody : MonoBehaviour
{
    const int Variants = 6;

    public int head, arms, body, legs, wings, basematindx;
    public bool face;
    public GameObject[] Garms = new GameObject[0];

    public void increasehead() => head = (head + 1) % Variants;
    public void increasebody() => body = (body + 1) % Variants;
    public void increaselegs() => legs = (legs + 1) % Variants;
    public void headmaterial() => face = !face;
    public void basetexture() => basematindx = (basematindx + 1) % Variants;
    public void wingsonoff() => wings = wings > 0 ? 0 : 1;

    public void increasearms()
    {
        arms = (arms + 1) % Variants;
        ShowArms();
    }

    public void randomize()
    {
        head = Random.Range(0, Variants);
        body = Random.Range(0, Variants);
        legs = Random.Range(0, Variants);
        face = Random.Range(0, 2) == 1;
        basematindx = Random.Range(0, Variants);
        wings = Random.Range(0, 2);
        arms = Random.Range(0, Variants);
        ShowArms();
    }

    void ShowArms()
    {
        for (int i = 0; i < Garms.Length; i++) Garms[i].SetActive(i == arms);
    }
}
