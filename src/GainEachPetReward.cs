/*
 * On start, spawns one pet of each of the six pet types listed below through the pet manager,
 * passing false as the second argument every time.
 */
namespace Elvinor.FrogeSurvivors
{
    public class GainEachPetReward : CustomLevelReward
    {
        private void Start()
        {
            PlayerPetManager ppm = Singleton<PlayerPetManager>.Instance;
            ppm.SpawnPet(PetType.Combat, false);
            ppm.SpawnPet(PetType.Collector, false);
            ppm.SpawnPet(PetType.Planter, false);
            ppm.SpawnPet(PetType.Waterer, false);
            ppm.SpawnPet(PetType.FastGrowApplier, false);
            ppm.SpawnPet(PetType.FertilizerApplier, false);
        }
    }
}
