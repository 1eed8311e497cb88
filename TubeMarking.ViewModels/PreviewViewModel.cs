/*
 * Shows a document one paragraph at a time for preview. ParagraphNumber holds the 1-based position
 * and drives navigation. Setting it to a valid number raises a change notification and then moves
 * CurrentParagraph to the matching list entry. The next and previous commands only step
 * ParagraphNumber up or down by one.
 */
using System.Linq;

using Utils.MVVM;
using System.Windows.Input;

namespace TubeMarking.ViewModels
{
    public class PreviewViewModel : ObservableObject
    {
        public PreviewViewModel(DocumentViewModel documentVM)
        {
            DocumentVM = documentVM;
            // Starts on the first paragraph to match the initial ParagraphNumber of 1; if the list
            // is empty this is null.
            _currentParagraph = documentVM.Paragraphs.FirstOrDefault();
        }

        public DocumentViewModel DocumentVM { get; private set; }

        private int _paragraphNumber = 1;
        public int ParagraphNumber
        {
            get { return _paragraphNumber; }
            set
            {
                if (_paragraphNumber != value)
                {
                    // Numbers outside 1..TotalParagraphCount are dropped without notice, so
                    // GoToNext on the last paragraph or GoToPrev on the first changes nothing;
                    // e.g. with 3 paragraphs, setting 4 or 0 is ignored.
                    if (value <= 0 || value > TotalParagraphCount)
                        return;

                    _paragraphNumber = value;
                    OnPropertyChanged(() => ParagraphNumber);
                    // The number is 1-based but the list index is 0-based, hence the subtraction.
                    CurrentParagraph = DocumentVM.Paragraphs[value - 1];
                }
            }
        }

        public int TotalParagraphCount
        {
            get { return DocumentVM.Paragraphs.Count; }
        }

        private ParagraphViewModel _currentParagraph;
        public ParagraphViewModel CurrentParagraph
        {
            get { return _currentParagraph; }
            set
            {
                // Setting CurrentParagraph directly does not change ParagraphNumber.
                if (_currentParagraph != value)
                {
                    _currentParagraph = value;
                    OnPropertyChanged(() => CurrentParagraph);
                }
            }
        }

        public ICommand GoToNextCommand
        {
            get { return new RelayCommand(GoToNext); }
        }

        public void GoToNext()
        {
            ParagraphNumber++;
        }

        public ICommand GoToPrevCommand
        {
            get { return new RelayCommand(GoToPrev); }
        }

        public void GoToPrev()
        {
            ParagraphNumber--;
        }
    }
}
