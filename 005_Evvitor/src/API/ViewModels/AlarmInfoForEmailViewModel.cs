/*
 * Wraps one alarm's text for an email; the empty constructor leaves Tresc null.
 */
namespace Evvitor.API.ViewModels
{
    public class AlarmInfoForEmailViewModel
    {
        public AlarmInfoForEmailViewModel()
        {

        }

        public AlarmInfoForEmailViewModel(string treść)
        {
            Tresc = treść;
        }


        public string Tresc { get; set; }

    }
}
