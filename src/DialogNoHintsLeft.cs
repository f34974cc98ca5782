/*
 * Inherits all DialogScreen behaviour and adds no members of its own.
 */
using UnityEngine;


public class DialogNoHintsLeft : DialogScreen
{
}
