// Stand-in for Toon People's female character customiser (ToonPeople.TPFemalePrefabMaker), in the variant the project
// uses (IndexValue, Next...color(6)). It holds no meshes or art: it keeps which part and colour is chosen and the
// on/off toggles, and reports them back. Part counts follow the part objects ActorCreator holds.
using UnityEngine;

namespace ToonPeople
{
    public class TPFemalePrefabMaker : MonoBehaviour
    {
        const int Hats = 3, Hairs = 7, Chests = 9, Jackets = 2, Legs = 4, Feet = 3, Ties = 3;
        // Argument of the Next...color calls that applies IndexValue instead of stepping to the next colour.
        const int UseIndexValue = 6;

        public Material[] MATSkins = new Material[0], MATEyes = new Material[0], MATGlasses = new Material[0];
        public Material[] MATHatA = new Material[0], MATHatB = new Material[0], MATHatC = new Material[0];
        public Material[] MAThairA = new Material[0], MAThairB = new Material[0], MAThairC = new Material[0], MAThairD = new Material[0],
            MAThairE = new Material[0], MAThairF = new Material[0], MAThairG = new Material[0];
        public Material[] MATJacket = new Material[0], MATSweater = new Material[0], MATDress = new Material[0], MATShirtA = new Material[0],
            MATShirtB = new Material[0], MATTshirt = new Material[0], MATLegs = new Material[0];
        public Material[] MATFeetA = new Material[0], MATFeetB = new Material[0], MATFeetC = new Material[0];
        public Material[] MATTie = new Material[0], MATBowtie = new Material[0];

        public int hat, hair, chest, jacket, legs, feet, tie;
        public int hatcolor, haircolor, skincolor, eyescolor, glassescolor, jacketcolor, chestcolor, legscolor, feetcolor, tiecolor;
        public int IndexValue;
        public bool elder, glassesactive, haircoloractive, hatactive, jacketactive, legsactive, tieactive, tieactivecolor;

        // Nothing to gather: the stand-in has no part objects.
        public void Getready() { }

        public void Randomize()
        {
            hat = Random.Range(0, Hats);
            hair = Random.Range(0, Hairs);
            chest = Random.Range(0, Chests);
            jacket = Random.Range(0, Jackets);
            legs = Random.Range(0, Legs);
            feet = Random.Range(0, Feet);
            tie = Random.Range(0, Ties);
            hatactive = Random.Range(0, 2) == 1;
            jacketactive = Random.Range(0, 2) == 1;
            tieactive = Random.Range(0, 2) == 1;
        }

        public void Nude()
        {
            hatactive = false;
            jacketactive = false;
            legsactive = false;
            tieactive = false;
        }

        public void ResetSkin() => skincolor = 0;

        public void GlassesOn() => glassesactive = true;
        public void GlassesOff() => glassesactive = false;
        public void ElderOn() => elder = true;
        public void ElderOff() => elder = false;

        public void Nexthat() { hat = (hat + 1) % Hats; hatactive = true; }
        public void Nexthair() => hair = (hair + 1) % Hairs;
        public void Nextchest() => chest = (chest + 1) % Chests;
        public void Nextjacket() { jacket = (jacket + 1) % Jackets; jacketactive = true; }
        public void Nextlegs() { legs = (legs + 1) % Legs; legsactive = true; }
        public void Nextfeet() => feet = (feet + 1) % Feet;
        public void Nexttie() { tie = (tie + 1) % Ties; tieactive = true; }

        public void Nexthatcolor(int step) => hatcolor = Pick(hatcolor, step);
        public void Nexthaircolor(int step) => haircolor = Pick(haircolor, step);
        public void Nextskincolor(int step) => skincolor = Pick(skincolor, step);
        public void Nexteyescolor(int step) => eyescolor = Pick(eyescolor, step);
        public void Nextglasses(int step) => glassescolor = Pick(glassescolor, step);
        public void Nextjacketcolor(int step) => jacketcolor = Pick(jacketcolor, step);
        public void Nextchestcolor(int step) => chestcolor = Pick(chestcolor, step);
        public void Nextlegscolor(int step) => legscolor = Pick(legscolor, step);
        public void Nextfeetcolor(int step) => feetcolor = Pick(feetcolor, step);
        public void Nexttiecolor(int step) => tiecolor = Pick(tiecolor, step);

        int Pick(int current, int step) => step == UseIndexValue ? IndexValue : current + step;
    }
}
