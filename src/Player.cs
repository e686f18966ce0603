/*
 * Declares the player as an Entity subclass with no members of its own.
 */
using UnityEngine;

public class Player : Entity
{
}
