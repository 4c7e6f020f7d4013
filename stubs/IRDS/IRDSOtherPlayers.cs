// Stand-in for iRDS's IRDSOtherPlayers (the online-player record handed to IRDSPlaceCars.AddNewPlayerCar; nothing is read from it).
public class IRDSOtherPlayers
{
}
