/*
 * Loads weapon stats once, when the singleton is constructed, from the Data/WeaponList text
 * resource into a dictionary keyed by id. ParseWeaponBalance turns each Weapon element into a
 * WeaponBalance, logging values it cannot parse and keeping the defaults for them. GetBalance
 * never throws for a missing id: it falls back to weaponZero, the built-in stats set up before
 * parsing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using System.Xml;

public class WeaponSystem : Singleton<WeaponSystem>
{
  private const string pathFile = "Data/WeaponList";

  /// <summary>
  /// Fallback stats for ids with no entry, including the empty id: values 1 to 2, attack speed 1,
  /// arm2, bracelet animation, no zone or range attack.
  /// </summary>
  private WeaponBalance weaponZero ;
  private Dictionary<string, WeaponBalance> balance;
  
  
  public enum AnimationType
  {
    bracelet,
    sword,
    stick,
    sword_shield,
    bracelet_shield,
    /// <summary>
    /// throwing shares the value 4 with bracelet_shield, so a parsed animtype of 4 can't tell them
    /// apart; end follows as 5.
    /// </summary>
    throwing = 4,
    end
  }

  public enum WeaponPosition
  {
    arm1,
    arm2,
    palm1,
    palm2,
    palm12,
  }

  public struct WeaponBalance
  {
    public string id;
    public float minValue;
    public float maxValue;
    public float attackSpeed;
    public WeaponPosition position;
    public AnimationType animType;
    public bool zoneAttack;
    public bool range;
  }

  public WeaponSystem() 
  {
    weaponZero.id = string.Empty;
    weaponZero.minValue = 1f;
    weaponZero.maxValue = 2f;
    weaponZero.position = WeaponPosition.arm2;
    weaponZero.attackSpeed = 1f;
    weaponZero.animType = AnimationType.bracelet;
    weaponZero.zoneAttack = false;
    weaponZero.range = false;
    
    this.Parse();
  }

  private void Parse()
  {
    var weaponFile = (TextAsset)Resources.Load(pathFile);
    var weaponXml = new XmlDocument();
    weaponXml.InnerXml = weaponFile.text;

    var weaponListXml = weaponXml.GetElementsByTagName("Weapon");

    this.balance = new Dictionary<string, WeaponBalance>();

    foreach (XmlNode currWeapon in weaponListXml)
    {
      WeaponBalance currBalance = this.ParseWeaponBalance(currWeapon);
      // A repeated id makes Dictionary.Add throw out of the constructor.
      this.balance.Add(currBalance.id, currBalance);
    }
  }

  private WeaponBalance ParseWeaponBalance(XmlNode weapon)
  {
    WeaponBalance w;
    string id = string.Empty;
    float minValue = 0;
    float maxValue = 0;
    float speed = 0;
    var position = WeaponPosition.palm1;
    var animType = AnimationType.sword;
    var zone = false;
    var range = false;

    foreach (XmlAttribute attrib in weapon.Attributes)
    {
      // Attribute names match case-insensitively and unknown ones are ignored. The error messages
      // include the id only if the id attribute came earlier in the element.
      switch (attrib.Name.ToLower())
      {
        case "id":
          id = attrib.Value;
          break;
        case "minvalue":
          // The data file writes decimals with a point whatever the device's culture; a failed parse
          // leaves the value at 0.
          if (!float.TryParse(attrib.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out minValue))
          {
            Debug.LogError("Cannot parse value for weapon " + id);
          }
          break;
        case "maxvalue":
          if (!float.TryParse(attrib.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out maxValue))
          {
            Debug.LogError("Cannot parse value for weapon " + id);
          }
          break;
        case "speed":
          if (!float.TryParse(attrib.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out speed))
          {
            Debug.LogError("Cannot parse value for weapon " + id);
          }
          break;

        case "position":
          var posInt = 0;
          // position and animtype are stored as integers and cast as they are, so e.g. 5 yields a
          // WeaponPosition value with no name.
          if (int.TryParse(attrib.Value, out posInt))
          {
            position = (WeaponPosition)posInt;
          }
          else
          {
            Debug.LogError("Cannot parse value for weapon " + id);
          }
          break;

        case "animtype":
          var animInt = 0;
          if (int.TryParse(attrib.Value, out animInt))
          {
            animType = (AnimationType)animInt;
          }
          else
          {
            Debug.LogError("Cannot parse value for weapon " + id);
          }
          break;

        case "zoneattack":
          var zoneVal = false;
          if (bool.TryParse(attrib.Value, out zoneVal))
          {
            zone = zoneVal;
          }
          else
          {
            Debug.LogError("Cannot parse value for weapon " + id);
          }
          break;
        // Presence alone marks the weapon ranged; the attribute's value is never read.
        case "range":
          range = true;
          break;
      }
    }

    w.id = id;
    w.minValue = minValue;
    w.maxValue = maxValue;
    w.attackSpeed = speed;
    w.animType = animType;
    w.position = position;
    w.zoneAttack = zone;
    w.range = range;

    return w;
  }

  public WeaponBalance GetBalance(string id)
  {
    if (!balance.ContainsKey(id))
    {
      return weaponZero;
    }
    return balance[id];
  }
}
