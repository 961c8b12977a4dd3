/*
 * Declares PlayerFarm as a Singleton subclass with no members of its own.
 */
namespace Elvinor.FrogeSurvivors
{
    public class PlayerFarm : Singleton<PlayerFarm>
    {
    }
}
