/*
 * Smile playback with separate setup for a character pair or for a non-character object. The Play
 * methods match those setups, and Destroy ends the controller.
 */
namespace Game
{
    public interface ISendSmileController
    {
        void InitForCharacter(int smileId, uint sender, uint receiver, IServices services);
        /// <summary>
        /// For non-characters a single uint network object is paired with an int object id, in
        /// place of the sender and receiver pair used for characters.
        /// </summary>
        void InitForNonCharacter(int smileId, uint netObject, int objectId, IServices services);
        void PlayForCharacter();
        void PlayForNonCharacter();
        void PlayForNonCharacterSender();
        void Destroy();
    }
}
