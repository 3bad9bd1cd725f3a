// Where a FinigachaMachineManager reads and writes the player's state of a machine (PlayerFinigachaMachineStore).
public interface IPlayerFinigachaMachineStore
{
    PlayerFinigachaMachine GetMachine(string machineReference);
    void WriteMachine(PlayerFinigachaMachine machine);
}
