namespace MITANIA.FrontEnd.Model
{
    /// <summary>
    /// User rights as stored in User_Roll.Rid (3 = modify template, the right MainWindow checks before offering to save a card).
    /// </summary>
    public enum Roles
    {
        AllowToEditCard = 3
    }
}
