namespace Game
{
    /// <summary>
    /// An emoji dragged out of the inventory onto a cast receiver.
    /// </summary>
    public class CastDataSmile : ICastDataSmile
    {
        public CastDataSmile(int smileId)
        {
            SmileId = smileId;
        }

        public CastDataTypes CastDataType => CastDataTypes.Smile;

        public int SmileId { get; }
    }
}
