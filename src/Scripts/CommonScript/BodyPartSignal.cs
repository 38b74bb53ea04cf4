/*
 * Tags a GameObject with a Hero.BodyPart value set in the Inspector.
 */
using UnityEngine;

public class BodyPartSignal : MonoBehaviour
{
    public Hero.BodyPart bodyPart;
}
