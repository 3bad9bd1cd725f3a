// What owns a scene's common modals (BaseModals and the scene sets deriving from it).
public interface ICommonModalOwner
{
}
