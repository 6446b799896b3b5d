/*
 * Holds an inspector-set id and upgraded value for one color button.
 */
using UnityEngine;

public class PlayerColorButton : MonoBehaviour {

    public int id;
    public int upgraded;
}
