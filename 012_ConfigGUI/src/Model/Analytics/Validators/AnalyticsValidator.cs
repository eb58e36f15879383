/*
 * Provides the comparison rules that validators run. Each checker holds a getter for the current
 * input, a reference value, and a predicate that its constructor assigns. Check evaluates the
 * predicate against a fresh read of the input, stores the outcome in IsValid and returns it.
 * GetError builds its message from that stored outcome, so it is meaningful only after Check.
 * BaseChecker compares an input and a reference of one type, while BaseCheckerInside lets the two
 * types differ and leaves the comparison to derived predicates. The generic subclasses turn
 * IComparable.CompareTo results into =, ≠, <, >, <= and >= tests.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace ConfigGUI.Model.Analytics.Validators
{
    /// <summary>
    /// Carries the getter rather than a value, so the predicate decides when to read the current
    /// setting.
    /// </summary>
    public struct CheckerArgs<T>
    {
        internal CheckerArgs(Func<T> value)
        {
            Value = value;
        }

        public Func<T> Value { get; }
    }


    /// <summary>
    /// Базовый проверяемый параметр
    /// </summary>
    public abstract class BaseChecker<T> : IChecker
    {
        /// <summary>
        /// Invoked during Check, so changing the underlying setting between Check calls changes the
        /// result.
        /// </summary>
        protected Func<T> InputValue;

        protected T CheckValue;

        /// <summary>
        /// Функция проверки состояния
        /// </summary>
        protected Predicate<CheckerArgs<T>> Checker { get; set; }

        /// <summary>
        /// Stays false until Check runs, so GetError called before any Check reports the rule as
        /// failed.
        /// </summary>
        protected bool IsValid { get; set; }

        /// <summary>
        /// Derived constructors must assign Checker, because Check calls it with no null test.
        /// </summary>
        protected BaseChecker(Func<T> inputValue, T checkValue)
        {
            InputValue = inputValue;
            CheckValue = checkValue;
        }

        /// <summary>
        /// An enum reference shows its Description text when it has one and otherwise its name, and
        /// any other value shows its ToString; either way ToSentence lowercases the text and
        /// capitalises the first letter.
        /// </summary>
        protected virtual string GetCheckerValueName() => CheckValue switch
        {
            Enum value => StringDescription.ToSentence(GetEnumDescription(value)),
            _ => StringDescription.ToSentence(CheckValue.ToString())
        };

        private string GetEnumDescription(Enum value)
        {
            // Finds the enum member's field by name so that its DescriptionAttribute can be read;
            // without the attribute the member name is returned.
            FieldInfo fi = value.GetType().GetField(value.ToString());

            if (Attribute.GetCustomAttribute(fi, typeof(DescriptionAttribute)) is DescriptionAttribute attribute)
                return attribute.Description;

            return value.ToString();
        }

        /// <summary>
        /// Запуск проверки и возврат результата
        /// </summary>
        /// <returns> Результат проверки</returns>
        public bool Check()
        {
            // Passes the getter, not its value, and keeps the outcome for GetError.
            return IsValid = Checker(new CheckerArgs<T>(InputValue));
        }

        public virtual string GetError()
        {
            // When the last Check passed, this returns an empty string.
            if (!IsValid)
                return $"Параметр \"{InputValue.GetType().Name}\" должен быть = \"{GetCheckerValueName()}\"";
            else
                return string.Empty;
        }
    }

    /// <summary>
    /// Follows the same Check and GetError contract as BaseChecker, but the input type T and the
    /// reference type U differ, so only the derived predicates decide how they are compared.
    /// </summary>
    public abstract class BaseCheckerInside<T, U> : IChecker
    {
        protected Func<T> InputValue;

        protected U CheckValue;

        /// <summary>
        /// Функция проверки состояния
        /// </summary>
        protected Predicate<CheckerArgs<T>> Checker { get; set; }

        protected bool IsValid { get; set; }

        public BaseCheckerInside(Func<T> inputValue, U checkValue)
        {
            InputValue = inputValue;
            CheckValue = checkValue;
        }

        protected virtual string GetCheckerValueName() => CheckValue switch
        {
            Enum value => StringDescription.ToSentence(GetEnumDescription(value)),
            _ => StringDescription.ToSentence(CheckValue.ToString())
        };

        /// <summary>
        /// Protected here so that derived checkers can describe an enum read from the input, as
        /// FrameRateChecker does.
        /// </summary>
        protected string GetEnumDescription(Enum value)
        {
            FieldInfo fi = value.GetType().GetField(value.ToString());

            if (Attribute.GetCustomAttribute(fi, typeof(DescriptionAttribute)) is DescriptionAttribute attribute)
                return attribute.Description;

            return value.ToString();
        }

        /// <summary>
        /// Запуск проверки и возврат результата
        /// </summary>
        /// <returns> Результат проверки</returns>
        public bool Check()
        {
            return IsValid = Checker(new CheckerArgs<T>(InputValue));
        }

        public virtual string GetError()
        {
            if (!IsValid)
                return $"Параметр \"{InputValue.GetType().Name}\" должен быть = \"{GetCheckerValueName()}\"";
            else
                return string.Empty;
        }
    }

    /// <summary>
    /// Равенство
    /// </summary>
    public class EqualChecker<T> : BaseChecker<T> where T : IComparable
    {
        public EqualChecker(Func<T> inputValue, T checkValue) : base(inputValue, checkValue)
        {
            // CompareTo returns zero on equality; enums are compared by their underlying numeric
            // values.
            Checker = x => x.Value().CompareTo(CheckValue) == 0;
        }

        public override string GetError()
        {
            // The else branch is reached only when IsValid is true, where base.GetError returns an
            // empty string; the sibling classes below use the same pattern.
            if (!IsValid)
                return $"Параметр \"{InputValue.GetType().Name}\" должен быть = \"{CheckValue.ToString()}\"";
            else
                return base.GetError();
        }
    }

    /// <summary>
    /// Неравенство
    /// </summary>
    public class NotEqualChecker<T> : BaseChecker<T> where T : IComparable
    {
        public NotEqualChecker(Func<T> inputValue, T checkValue) : base(inputValue, checkValue)
        {
            Checker = x => x.Value().CompareTo(CheckValue) != 0;
        }

        public override string GetError()
        {
            if (!IsValid)
                return $"Параметр \"{InputValue.GetType().Name}\" не должен быть = \"{CheckValue.ToString()}\"";
            else
                return base.GetError();
        }
    }

    /// <summary>
    /// Меньше
    /// </summary>
    public class LessChecker<T> : BaseChecker<T> where T : IComparable
    {
        /// <summary>
        /// Unlike EqualChecker and NotEqualChecker, the constructor is internal, so only this
        /// assembly creates these checkers.
        /// </summary>
        internal LessChecker(Func<T> inputValue, T checkValue) : base(inputValue, checkValue)
        {
            // With reference 10, an input of 9 gives a negative CompareTo and passes, while 10
            // gives zero and fails.
            Checker = x => x.Value().CompareTo(CheckValue) < 0;
        }

        public override string GetError()
        {
            if (!IsValid)
                return $"Параметр \"{InputValue.GetType().Name}\" должен быть < \"{CheckValue.ToString()}\"";
            else
                return base.GetError();
        }
    }

    /// <summary>
    /// Больше
    /// </summary>
    public class MoreChecker<T> : BaseChecker<T> where T : IComparable
    {
        internal MoreChecker(Func<T> inputValue, T checkValue) : base(inputValue, checkValue)
        {
            Checker = x => x.Value().CompareTo(CheckValue) > 0;
        }

        public override string GetError()
        {
            if (!IsValid)
                return $"Параметр \"{InputValue.GetType().Name}\" должен быть > \"{CheckValue.ToString()}\"";
            else
                return base.GetError();
        }
    }

    /// <summary>
    /// Меньше или равно
    /// </summary>
    public class LessOrEqualChecker<T> : BaseChecker<T> where T : IComparable
    {
        internal LessOrEqualChecker(Func<T> inputValue, T checkValue) : base(inputValue, checkValue)
        {
            // With reference 10, an input of 10 passes and 11 fails; for enums the result depends
            // on the members' numeric values.
            Checker = x => x.Value().CompareTo(CheckValue) <= 0;
        }

        public override string GetError()
        {
            if (!IsValid)
                return $"Параметр \"{InputValue.GetType().Name}\" должен быть <= \"{CheckValue.ToString()}\"";
            else
                return base.GetError();
        }
    }

    /// <summary>
    /// Больше или равно
    /// </summary>
    public class MoreOrEqualChecker<T> : BaseChecker<T> where T : IComparable
    {
        internal MoreOrEqualChecker(Func<T> inputValue, T checkValue) : base(inputValue, checkValue)
        {
            // With reference 10, inputs of 10 and 11 pass and 9 fails.
            Checker = x => x.Value().CompareTo(CheckValue) >= 0;
        }

        public override string GetError()
        {
            if (!IsValid)
                return $"Параметр \"{InputValue.GetType().Name}\" должен быть >= \"{CheckValue.ToString()}\"";
            else
                return base.GetError();
        }
    }
}
