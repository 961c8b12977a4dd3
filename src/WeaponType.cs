/*
 * Weapon identifiers: 25 members numbered 0 to 24 in declaration order.
 */
namespace Elvinor.FrogeSurvivors
{
    public enum WeaponType
    {
        TestMeleeThing,
        TestProjectile,
        TongueLash,
        ToadOil,
        Larynx,
        TadpoleSpew,
        BonkHammer,
        Haybale,
        Multitool,
        Katana,
        Sniper,
        MowerBlade,
        WaterBeam,
        WeedWacker,
        Bombs,
        Pitchfork,
        Boomerang,
        LawnMower,
        BouncyBall,
        MoleTurret,
        CrowBoom,
        FairyDance,
        Yoyo,
        WoodAxe,
        /// <summary>
        /// Each value comes from the member's position, so inserting or reordering a member
        /// renumbers every later one, while adding at the end keeps existing numbers.
        /// </summary>
        TwinScythes,
    }
}
