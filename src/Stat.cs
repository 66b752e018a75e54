/*
 * Holds one numeric character stat whose effective value is base plus additional, scaled up by a
 * percentage bonus, along with a stack of effect colours whose newest entry is the current colour.
 * Writing Value takes the bonus out of the request, clamps it to MinValue..MaxValue, adds
 * CoeffDelta, stores the difference from the base as additionalValue and raises the change
 * events. Writing BaseValue or Bonus only raises changedEvent with the recomputed, clamped total.
 * The raw fields are loaded from and saved to JSON or BSON under the same six keys; bonus and the
 * colour stack take no part in either.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Описание стата
/// </summary>
[System.Serializable]
public class Stat
{
    public delegate void LifeStatChangeDelegate(Stat sender, float value); //срабатывает каждый раз когда логически значение изменяется
    public delegate void LifeStatChangedSecondaryDelegate(Stat sender, float value);
    public delegate void ResourceChangedDelegate(Stat sender, float value);
    public delegate void ColorChangedDelegate(Color newColor);

    /// <summary>
    /// Raised from the Value setter only when the new total differs from the stored base plus
    /// additional, and on every BaseValue or Bonus write.
    /// </summary>
    public event LifeStatChangeDelegate changedEvent;
    /// <summary>
    /// resChangedEvent and lifeStatChangedSecondaryEvent are raised after every enabled Value write
    /// with the stored total, whether or not it changed.
    /// </summary>
    public event ResourceChangedDelegate resChangedEvent;
    public event LifeStatChangedSecondaryDelegate lifeStatChangedSecondaryEvent;
    public event ColorChangedDelegate ColorChangeEvent;

    /// <summary>
    /// The newest colour on the stack wins; white when no effect colour is present.
    /// </summary>
    public Color GetCurrentColor
    {
        get
        {
            var result = Color.white;
            if (colors.Count > 0)
            {
                result = colors[colors.Count - 1];
            }
            return result;
        }
    }

    public void AddEffectColor(Color newColor)
    {
        // Pushes onto the stack and announces the pushed colour as the new current colour.
        colors.Add(newColor);
        if (ColorChangeEvent != null)
        {
            ColorChangeEvent(colors[colors.Count - 1]);
        }
    }

    public void RemoveEffectColor(Color color)
    {
        // List.Remove drops only the first equal entry, so a colour added twice stays active until
        // it is removed twice; listeners then get the newest remaining colour or white.
        colors.Remove(color);
        var currentColor = Color.white;
        if (colors.Count > 0)
        {
            currentColor = colors[colors.Count - 1];
        }
        if (ColorChangeEvent != null)
        {
            ColorChangeEvent(currentColor);
        }
    }


    

    public string name = string.Empty;
    [SerializeField]
    private float baseValue = 100;
    [SerializeField]
    private float bonus = 0;
    [SerializeField]
    private float additionalValue = 0;
    [SerializeField]
    private float coeffDelta;

    public float MinValue = 0;
    public float MaxValue = 100;

    public float criticalPercent = 0.3f;

    /// <summary>
    /// Effect colour stack; the order of addition decides the current colour.
    /// </summary>
    private List<Color> colors = new List<Color>();

    /// <summary>
    /// When false, Value writes are ignored with a warning, while BaseValue and Bonus writes still
    /// apply.
    /// </summary>
    public bool enabled = true;

    public Stat(string name)
    {
        this.name = name;

    }

    public float Value
    {
        get
        {
            // Bonus is a percentage of base plus additional: base 100, additional 20 and bonus 10
            // give 120 + 12 = 132.
            return baseValue + additionalValue + (baseValue + additionalValue) * Bonus / 100f;
        }
        set
        {
            if (enabled)
            {
                // The request is a total as the getter returns it, so Bonus is taken out first.
                // Example: MinValue 0, MaxValue 100, no Bonus, CoeffDelta 5 and a request of 120
                // give 100 + 5 = 105, so the stored total can exceed MaxValue by CoeffDelta.
                var realValue = Mathf.Clamp(value / (1f + Bonus / 100f), MinValue, MaxValue) + CoeffDelta;
                // The comparison leaves out Bonus, so it tests the raw stored total, not what the
                // Value getter returns.
                if ((changedEvent != null) && (realValue != (baseValue + additionalValue)))
                {
                    changedEvent(this, realValue);
                }
                // The base is not touched here; the whole difference goes into additionalValue,
                // which can go negative. With base 100 and realValue 105 it becomes 5.
                additionalValue = realValue - baseValue;
                if (resChangedEvent != null)
                {
                    resChangedEvent(this, baseValue + additionalValue);
                }
                if (lifeStatChangedSecondaryEvent != null)
                {
                    lifeStatChangedSecondaryEvent(this, baseValue + additionalValue);
                }
            }
            else
            {
                Debug.LogWarning(name + " is not enabled");
            }
        }
    }

    public float BaseValue
    {
        get
        {
            return baseValue;
        }
        set
        {
            baseValue = value;
            // additionalValue is kept, so changing the base moves the total by the same amount.
            float realValue = Mathf.Clamp(this.Value, this.MinValue, this.MaxValue);
            if (changedEvent != null)
            {
                changedEvent(this, realValue);
            }
        }
    }
    public float Bonus
    {
        get
        {
            return bonus;
        }
        set
        {
            bonus = value;
            // Only the getter's scaling changes; the other stored fields stay as they were.
            float realValue = Mathf.Clamp(Value, MinValue, MaxValue);
            if (changedEvent != null)
            {
                changedEvent(this, realValue);
            }
        }
    }
    public float CoeffDelta
    {
        get
        {
            return coeffDelta;
        }
        set
        {
            coeffDelta = value;
        }
    }

    /// <summary>
    /// Формирует объект на основе информации из JSON
    /// </summary>
    /// <param name="json">Описание энтиьи для создания объекта в JSON формате</param>
    public void Init(JSONObject json)
    {
        // Reads each float by key; bonus and enabled keep their current values.
        baseValue = json["BaseValue"].f;
        additionalValue = json["AdditionalValue"].f;
        coeffDelta = json["CoeffDelta"].f;
        MaxValue = json["MaxValue"].f;
        MinValue = json["MinValue"].f;
        criticalPercent = json["CriticalPercent"].f;
    }

    /// <summary>
    /// Создает объект в формате JSON на основе текущего объекта
    /// </summary>
    /// <returns>JSON объект</returns>
    public JSONObject GetJSONObject()
    {
        var jsonObject = new JSONObject();
        jsonObject.AddField("BaseValue", baseValue);
        jsonObject.AddField("AdditionalValue", additionalValue);
        jsonObject.AddField("CoeffDelta", coeffDelta);
        jsonObject.AddField("MaxValue", MaxValue);
        jsonObject.AddField("MinValue", MinValue);
        jsonObject.AddField("CriticalPercent", criticalPercent);
        return jsonObject;
    }

    /// <summary>
    /// Формирует объект на основе информации из BSON
    /// </summary>
    /// <param name="bson">Описание энтиьи для создания объекта в BSON формате</param>
    public void InitBsonData(Bson.BSONValue bson)
    {
        // Every field is read as a double, fractions kept.
        baseValue = Convert.ToSingle(bson["BaseValue"].doubleValue);
        additionalValue = Convert.ToSingle(bson["AdditionalValue"].doubleValue);
        coeffDelta = Convert.ToSingle(bson["CoeffDelta"].doubleValue);
        MaxValue = Convert.ToSingle(bson["MaxValue"].doubleValue);
        MinValue = Convert.ToSingle(bson["MinValue"].doubleValue);
        criticalPercent = Convert.ToSingle(bson["CriticalPercent"].doubleValue);
    }

    /// <summary>
    /// Создает объект в формате BSON на основе текущего объекта
    /// </summary>
    /// <returns>BSON объект</returns>
    public Bson.BSONObject GetBSONObject()
    {
        var bsonObject = new Bson.BSONObject();
        // Writes the same keys as GetJSONObject, which InitBsonData reads back.
        bsonObject["BaseValue"] = (Bson.BSONValue)baseValue;
        bsonObject["AdditionalValue"] = (Bson.BSONValue)additionalValue;
        bsonObject["CoeffDelta"] = (Bson.BSONValue)coeffDelta;
        bsonObject["MaxValue"] = (Bson.BSONValue)MaxValue;
        bsonObject["MinValue"] = (Bson.BSONValue)MinValue;
        bsonObject["CriticalPercent"] = (Bson.BSONValue)criticalPercent;
        return bsonObject;
    }
}
