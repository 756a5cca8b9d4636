/*
 * Holds the current player's name and counters as static state shared by every manager.
 */
using UnityEngine;

public class Player
{
    public static string nombre;
    public static int money;
    public static int wins;
    public static int loses;
    public static int likes;
}
