/*
 * Maps a numeric binding value through two curved segments. Input from minimum to center spreads
 * over the lower half of the output range, and center to maximum over the upper half. Each segment
 * uses a logarithmic curve, and its exponential inverse serves ConvertBack. The setters keep
 * minimum ≤ center ≤ maximum on the input side and make the output center the midpoint. Calculate
 * handles boxing and int/double conversion, while Forward and Reverse pick the segment and clamp
 * values outside the range.
 */
using System.Windows;
using System.Windows.Data;
using System;

namespace NorvoZo.WPF
{
    [ValueConversion(typeof(int), typeof(int))]
    [ValueConversion(typeof(int), typeof(double))]
    [ValueConversion(typeof(double), typeof(int))]
    [ValueConversion(typeof(double), typeof(double))]
    public class LogarithmicConverter : IValueConverter
    {
        /// <summary>
        /// All six bounds start at zero; the output center is always derived and has no setter.
        /// </summary>
        double _inputMinimum;
        double _inputCenter;
        double _inputMaximum;
        double _outputMinimum;
        double _outputCenter;
        double _outputMaximum;
        /// <summary>
        /// Sets the curvature: a segment position t maps to ln(1 + (e^2 - 1)t) / 2, so t = 0 gives
        /// 0 and t = 1 gives 1.
        /// </summary>
        const double _bendingFactor = 2.0;

        public double InputMinimum
        {
            get { return _inputMinimum; }
            set
            {
                // Raising the minimum pushes maximum and center up to keep the order, e.g. minimum
                // 60 with center 50 and maximum 100 moves the center to 60.
                _inputMinimum = value;
                _inputMaximum = Math.Max(_inputMinimum, _inputMaximum);
                _inputCenter = Math.Min(Math.Max(_inputMinimum, _inputCenter), _inputMaximum);
            }
        }

        public double InputCenter
        {
            get { return _inputCenter; }
            set
            {
                // Setting the center widens the range outward rather than clamping the new value.
                _inputCenter = value;
                _inputMinimum = Math.Min(_inputCenter, _inputMinimum);
                _inputMaximum = Math.Max(_inputCenter, _inputMaximum);
            }
        }

        public double InputMaximum
        {
            get { return _inputMaximum; }
            set
            {
                _inputMaximum = value;
                _inputMinimum = Math.Min(_inputMaximum, _inputMinimum);
                _inputCenter = Math.Max(Math.Min(_inputMaximum, _inputCenter), _inputMinimum);
            }
        }

        public double OutputMinimum
        {
            get { return _outputMinimum; }
            set
            {
                _outputMinimum = value;
                _outputMaximum = Math.Max(_outputMinimum, _outputMaximum);
                // The output center is always the midpoint, e.g. 0 and 100 give 50.
                _outputCenter = _outputMinimum + ((_outputMaximum - _outputMinimum) / 2.0);
            }
        }

        public double OutputMaximum
        {
            get { return _outputMaximum; }
            set
            {
                _outputMaximum = value;
                _outputMinimum = Math.Min(_outputMaximum, _outputMinimum);
                _outputCenter = _outputMinimum + ((_outputMaximum - _outputMinimum) / 2.0);
            }
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Calculate(value, targetType, (input) =>
            {
                return (double)Forward((double)input);
            });
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Calculate(value, targetType, (input) =>
            {
                return (double)Reverse((double)input);
            });
        }

        object Calculate(object input, Type targetType, ValueMapper calculation)
        {
            // Only boxed double or int inputs and int or double targets are converted; anything
            // else returns UnsetValue.
            if (!(input is double) &&
                !(input is int))
                return DependencyProperty.UnsetValue;

            if (targetType != typeof(int) &&
                targetType != typeof(double))
                return DependencyProperty.UnsetValue;

            // A boxed int gives null from the as-cast, so it is then unboxed as int and widened.
            double? inputNumericValue = input as double?;

            if (inputNumericValue == null)
                inputNumericValue = (double)(int)input;

            if (targetType == typeof(double))
                return calculation((double)inputNumericValue);
            else
                return (int)Math.Round(calculation((double)inputNumericValue));
        }

        double Forward(double value)
        {
            // Example with input and output both 0 to 100 and input center 50: 25 lies in the
            // lower segment and maps to 50 * ln(1 + 6.389 * 25 / 50) / 2 ≈ 35.84.
            if ((value >= _inputMinimum) &&
                (value <= _inputCenter))
            {
                return CalculateLogarithmicSegment(_outputMinimum, _outputCenter,
                                    _inputMinimum, _inputCenter, value);
            }
            else if ((value > _inputCenter) && (value <= _inputMaximum))
            {
                return CalculateLogarithmicSegment(_outputCenter, _outputMaximum,
                                                   _inputCenter, _inputMaximum, value);
            }
            else
            {
                // Values outside the input range clamp to the nearer output end.
                if (value < _inputMinimum)
                    return _outputMinimum;
                else
                    return _outputMaximum;
            }
        }

        /// <summary>
        /// Same segment choice on the output side, mapped back through the exponential; with the
        /// bounds above, 35.84 returns 25.
        /// </summary>
        double Reverse(double value)
        {
            if ((value >= _outputMinimum) &&
                (value <= _outputCenter))
            {
                return CalculateExponentialSegment(_inputMinimum, _inputCenter,
                                    _outputMinimum, _outputCenter, value);
            }
            else if ((value > _outputCenter) && (value <= _outputMaximum))
            {
                return CalculateExponentialSegment(_inputCenter, _inputMaximum,
                                                   _outputCenter, _outputMaximum, value);
            }
            else
            {
                if (value < _outputMinimum)
                    return _inputMinimum;
                else
                    return _inputMaximum;
            }

        }

        /// <summary>
        /// rangeScale stretches the segment so the log argument runs from 1 at its start to e^2 at
        /// its end.
        /// </summary>
        double CalculateLogarithmicSegment(double outputStartValue, double outputEndValue,
                                           double inputStartValue, double inputEndValue,
                                           double value)
        {
            double rangeScale = (Math.Exp(_bendingFactor) - 1.0) / (inputEndValue - inputStartValue);
            double resultScale = outputEndValue - outputStartValue;
            return outputStartValue + resultScale * ((Math.Log(1.0 + rangeScale * (value - inputStartValue))
                                                            / _bendingFactor));
        }

        /// <summary>
        /// Inverse of CalculateLogarithmicSegment; Reverse passes input bounds as the output pair
        /// and output bounds as the input pair.
        /// </summary>
        double CalculateExponentialSegment(double outputStartValue, double outputEndValue,
                                           double inputStartValue, double inputEndValue,
                                           double value)
        {
            double rangeScale = _bendingFactor / (inputEndValue - inputStartValue);
            double resultScale = outputEndValue - outputStartValue;
            return outputStartValue + resultScale * ((Math.Exp(rangeScale * (value - inputStartValue))
                                                            - 1.0) / (Math.Exp(_bendingFactor) - 1.0));
        }

        /// <summary>
        /// Signature of the Forward or Reverse lambda that Calculate applies.
        /// </summary>
        private delegate double ValueMapper(double input);
    }
}
