/*
 * A component with three parameterless methods: Init, Start and Stop.
 */
namespace Game
{
    public interface IDepthOrderCtrl
    {
        void Init();
        void Start();
        void Stop();
    }
}
