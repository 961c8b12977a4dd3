/*
 * Lists the playable characters; CharacterProps entries and the saved persistent variables both
 * use one of these values to identify a character.
 */
namespace Elvinor.FrogeSurvivors
{
    public enum Character
    {
        Joe,
        Penelhoppe,
        Squeegee,
        Collier,
        Finn,
        Swifty,
        Stripe,
        Hunter,
        DrHopps,
        JamesPond,
        HueMann,
        Pumpkin,
        Billybob,
        Bubba,
        GregFromAccounting,
        Furog,
        Mignon,
        Plotty,
        Bean,
        Sprout,
        Truffle,
        SirHopselot,
        Cupcake,
        Serena,
    }
}
