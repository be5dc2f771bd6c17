namespace zaltanix.corebase.user
{
    /// <summary>The view of the local user: the model it shows.</summary>
    public class UserView
    {
        public UserModel Model { get; private set; }

        public void Show(UserModel model)
        {
            Model = model;
        }
    }
}
