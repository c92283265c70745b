namespace SolreTec.Common.Device
{
    public enum ECustomInputCode
    {
        FirstButton,
        SecondButton,
        DoubleButton,
        ScrollMoveUp,
        ScrollMoveDown,
        Button,
        Submit,
        VerticalUp,
        VerticalDown
    }
}
