/*
 * Three game states; an unset GameState defaults to Menu, its 0 value.
 */
using System;

using UnityEngine;
using UnityEngine.Events;
using MoreMountains.Feedbacks;
using Random = UnityEngine.Random;


namespace Elvinor.FrogeSurvivors
{
    public enum GameState
    {
        Menu,
        Playing,
        Paused,
    }
}
