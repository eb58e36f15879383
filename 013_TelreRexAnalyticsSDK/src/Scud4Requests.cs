using System;
using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK
{
    /// <summary>
    /// Класс собирает информацию для запроса рабочек анализатора
    /// </summary>
    /// <param name="ClassType">Тип объекта</param>
    /// <param name="Value">Пороговое значение</param>
    /// <param name="ReactionTime">Интервал буферизации тревоги для подавления помех</param>
    /// <param name="Group">Группа каналов</param>
    /// <param name="conditionType">Тип события</param>
    /// <param name="IsDeleted">True - тревога отключена</param>
    public class ClassCountingConditionRequest
    {
        /// <summary>
        /// Properties are get-only, so when reading JSON Newtonsoft.Json can fill them only through
        /// the constructor below, matching its parameter names to JSON names. Renaming a parameter
        /// changes what it receives.
        /// </summary>
        [JsonProperty("classType")]
        public ObjectClassType ClassType { get; }
        [JsonProperty("value")]
        public int Value { get; }
        /// <summary>
        /// Newtonsoft.Json writes a TimeSpan as text, so a reaction time of 5 seconds goes out as
        /// "00:00:05".
        /// </summary>
        [JsonProperty("reactionTime")]
        public TimeSpan ReactionTime { get; }
        /// <summary>
        /// Left out of the JSON entirely when Group equals its type's default value.
        /// </summary>
        [JsonProperty("group", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public ChannelsGroup Group { get; }
        [JsonProperty("conditionType")]
        public ClassCountingConditionType ConditionType { get; }
        [JsonProperty("deleted")]
        public bool IsDeleted { get; }

        public ClassCountingConditionRequest(ObjectClassType classType, int value, TimeSpan reactionTime, ChannelsGroup group, ClassCountingConditionType conditionType, bool isDeleted)
        {
            ClassType = classType;
            Value = value;
            ReactionTime = reactionTime;
            ConditionType = conditionType;
            Group = group;
            IsDeleted = isDeleted;
        }
    }
    /// <summary>
    /// Счетчик образов
    /// </summary>
    public class ClassCountingCondition : AlarmConditionDescription
    { 
        /// <summary>
        /// The properties below only forward to Request, so each of them throws
        /// NullReferenceException when Request is null.
        /// </summary>
        [JsonProperty("dataCondition")]
        public ClassCountingConditionRequest Request { get; }
        /// <summary>
        /// Тип объекта
        /// </summary>
        [JsonIgnore]
        public ObjectClassType ClassType => Request.ClassType;
        /// <summary>
        /// Пороговое значение
        /// </summary>
        [JsonIgnore]
        public int Value => Request.Value;
        /// <summary>
        /// Интервал буферизации тревоги для подавления помех
        /// </summary>
        [JsonIgnore]
        public TimeSpan ReactionTime => Request.ReactionTime;
        /// <summary>
        /// Группа каналов
        /// </summary>
        [JsonIgnore]
        public ChannelsGroup Group => Request.Group;
        /// <summary>
        /// True - тревога отключена
        /// </summary>
        [JsonIgnore]
        public bool IsDeleted => Request.IsDeleted;
        /// <summary>
        /// Тип события
        /// </summary>
        [JsonIgnore]
        public ClassCountingConditionType ConditionType => Request.ConditionType;
        public ClassCountingCondition(string id, string name, string description, ClassCountingConditionRequest request) : base(id, name, description)
        {
            Request = request;
        }

        /// <summary>
        /// For a condition that has no id yet, Create passes the text of Guid.Empty as the id
        /// instead of generating one.
        /// </summary>
        public static ClassCountingCondition Create(string name, string description, ClassCountingConditionRequest request) => new(Guid.Empty.ToString(), name, description, request); 
    }
}
