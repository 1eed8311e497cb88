using System.Globalization;
using Utils.MVVM;

namespace Norlenex.Symbols.ViewModels
{
    /// <summary>
    /// 序列号：起始值、结束值和格式（"0-999"、"000-999"、"a-z"、"A-Z"、"0.0-99.0"、"0.00-99.00"）
    /// </summary>
    public class SerialNumberViewModel : ObservableObject
    {
        private string _start;
        private string _end;
        private string _format;

        public SerialNumberViewModel()
        {
        }

        /// <summary>
        /// 由序列号符号的 Data（"start=end=format"）构造
        /// </summary>
        public SerialNumberViewModel(string data)
        {
            string[] parts = (data ?? string.Empty).Split('=');
            this._start = parts[0];
            this._end = parts.Length > 1 ? parts[1] : string.Empty;
            this._format = parts.Length > 2 ? parts[2] : string.Empty;
        }

        public string Start
        {
            get { return this._start; }
            set
            {
                if (this._start != value)
                {
                    this._start = value;
                    OnPropertyChanged(() => Start);
                }
            }
        }

        public string End
        {
            get { return this._end; }
            set
            {
                if (this._end != value)
                {
                    this._end = value;
                    OnPropertyChanged(() => End);
                }
            }
        }

        public string Format
        {
            get { return this._format; }
            set
            {
                if (this._format != value)
                {
                    this._format = value;
                    OnPropertyChanged(() => Format);
                }
            }
        }

        /// <summary>
        /// 第 pageIndex 个值：Start 加 pageIndex 步，递减的序列 pageIndex 为负。
        /// 例：Start "5"、End "3" 时 0、-1、-2 依次得 "5"、"4"、"3"。
        /// </summary>
        public string GetValue(int pageIndex)
        {
            if (string.IsNullOrEmpty(this._start))
            {
                return string.Empty;
            }
            decimal start;
            if (!decimal.TryParse(this._start, NumberStyles.Number, CultureInfo.InvariantCulture, out start))
            {
                return ((char)(this._start[0] + pageIndex)).ToString();
            }
            switch (this._format)
            {
                case "0.0-99.0":
                    return (start + pageIndex * 0.1m).ToString("0.0", CultureInfo.InvariantCulture);
                case "0.00-99.00":
                    return (start + pageIndex * 0.01m).ToString("0.00", CultureInfo.InvariantCulture);
                case "000-999":
                    return (start + pageIndex).ToString("000", CultureInfo.InvariantCulture);
                default:
                    return (start + pageIndex).ToString(CultureInfo.InvariantCulture);
            }
        }
    }
}
