using System;
using Newtonsoft.Json;

/// <summary>
/// Parameter with a GUID id; copies get a new id, except Clone, which keeps the original id.
/// </summary>
public class AParameter
{
    public enum Type
    {
        /// <summary>
        /// Flag values, so types combine with |; the default of all three is 0x7.
        /// </summary>
        INPARAMETER = 0x1,
        OUTPARAMETER = 0x2,
        RESULTPARAMETER = 0x4
    }

    /// <summary>
    /// Id of the parameter.
    /// </summary>
    public string Id;

    /// <summary>
    /// Name of the parameter.
    /// </summary>
    public System.Collections.Generic.Dictionary<string, string> Name;

    /// <summary>
    /// Content of the parameter.
    /// </summary>
    public object Content;

    /// <summary>
    /// Visibility of the parameter.
    /// </summary>
    public bool Visibility;

    /// <summary>
    /// Type of the parameter.
    /// </summary>
    public Type ParamType;

    /// <summary>
    /// Suffix of the parameter.
    /// </summary>
    public string Suffix;

    /// <summary>
    /// Prefix of the parameter.
    /// </summary>
    public string Prefix;

    /// <summary>
    /// Is it of the main director for the action.
    /// </summary>
    public bool IsDirector;

    /// <summary>
    /// Default constructor.
    /// </summary>
    public AParameter()
    {
        this.Id = System.Guid.NewGuid().ToString("N");
        this.Name = new System.Collections.Generic.Dictionary<string, string>();
        this.Content = null;
        this.Visibility = true;
        // By default a parameter is of all three types.
        this.ParamType = Type.INPARAMETER | Type.OUTPARAMETER | Type.RESULTPARAMETER;
        this.Suffix = "";
        this.Prefix = "";
        this.IsDirector = false;
    }

    /// <summary>
    /// Data constructor.
    /// </summary>
    /// <param name="name">Name of the parameter.</param>
    /// <param name="content">Value of the parameter.</param>
    /// <param name="visibility">Visibility of the parameter.</param>
    /// <param name="paramType">Type of the parameter.</param>
    /// <param name="suffix">Suffix of the value in UI.</param>
    /// <param name="prefix">Prefix of the value in UI.</param>
    /// <param name="isDirector">Is it of the main director for the action.</param>
    public AParameter(System.Collections.Generic.Dictionary<string, string> name, object content = null, bool visibility = true, Type paramType = (Type.INPARAMETER | Type.OUTPARAMETER | Type.RESULTPARAMETER), string suffix = "", string prefix = "", bool isDirector = false)
    {
        this.Id = System.Guid.NewGuid().ToString("N");
        // Keeps the source comparer, so key lookups behave as in the source dictionary.
        this.Name = name != null ? new System.Collections.Generic.Dictionary<string, string>(name.Count, name.Comparer) : new System.Collections.Generic.Dictionary<string, string>();
        if (name != null)
        {
            foreach (System.Collections.Generic.KeyValuePair<string, string> kvp in name)
            {
                // A null value in the source dictionary throws NullReferenceException here.
                this.Name.Add(kvp.Key, kvp.Value.Clone() as string);
            }
        }
        this.Content = content;
        this.Visibility = visibility;
        this.ParamType = paramType;
        this.Suffix = suffix != null ? suffix.Clone() as string : "";
        this.Prefix = prefix != null ? prefix.Clone() as string : "";
        this.IsDirector = isDirector;
    }

    /// <summary>
    /// Copy constructor.
    /// </summary>
    /// <param name="other">Other.</param>
    public AParameter(AParameter other)
    {
        this.Id = System.Guid.NewGuid().ToString("N");
        this.Name = other.Name != null ? new System.Collections.Generic.Dictionary<string, string>(other.Name.Count, other.Name.Comparer) : new System.Collections.Generic.Dictionary<string, string>();
        if (other.Name != null)
        {
            foreach (System.Collections.Generic.KeyValuePair<string, string> kvp in other.Name)
            {
                this.Name.Add(kvp.Key, kvp.Value.Clone() as string);
            }
        }
        // Content is shared by reference, not copied.
        this.Content = other.Content;
        this.Visibility = other.Visibility;
        this.ParamType = other.ParamType;
        this.Suffix = other.Suffix != null ? other.Suffix.Clone() as string : "";
        this.Prefix = other.Prefix != null ? other.Prefix.Clone() as string : "";
        this.IsDirector = other.IsDirector;
    }

    /// <summary>
    /// Unlike the copy constructor, keeps the Id, so the clone compares equal to this.
    /// </summary>
    public AParameter Clone()
    {
        AParameter clone = new AParameter(this);
        if (clone != null)
        {
            // Id is copied back so that == and Equals, which compare only Id, treat the clone as
            // the same parameter.
            clone.Id = this.Id != null ? this.Id.Clone() as string : System.Guid.NewGuid().ToString("N");
        }
        return clone;
    }

    public static bool operator ==(AParameter _this, AParameter other)
    {
        if (_this is null)
        {
            return other is null;
        }
        else
        {
            return _this.Equals(other);
        }
    }

    public static bool operator !=(AParameter _this, AParameter other)
    {
        return !(_this == other);
    }

    /// <summary>
    /// Equality depends only on Id and an exact runtime type match.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj is null || this.GetType() != obj.GetType())
        {
            return false;
        }
        var other = obj as AParameter;
        return this.Id == other.Id;
    }

    public override int GetHashCode()
    {
        return this.Id.GetHashCode();
    }
}

/// <summary>
/// Step with an id and its own parameter collection; copies always clone the collection.
/// </summary>
public class AStep
{
    /// <summary>
    /// Id of the step.
    /// </summary>
    public string Id;

    /// <summary>
    /// Parameters of the step.
    /// </summary>
    public ParameterManager ParameterManager;

    /// <summary>
    /// Default constructor.
    /// </summary>
    public AStep()
    {
        this.Id = System.Guid.NewGuid().ToString("N");
        this.ParameterManager = new ParameterManager();
    }

    /// <summary>
    /// Data constructor.
    /// </summary>
    /// <param name="parameterManager">List of parameters.</param>
    public AStep(ParameterManager parameterManager)
    {
        this.Id = System.Guid.NewGuid().ToString("N");
        this.ParameterManager = parameterManager != null ? parameterManager.Clone() : new ParameterManager();
    }

    /// <summary>
    /// Copy constructor.
    /// </summary>
    /// <param name="other">Other.</param>
    public AStep(AStep other)
    {
        this.Id = System.Guid.NewGuid().ToString("N");
        this.ParameterManager = other.ParameterManager != null ? other.ParameterManager.Clone() : new ParameterManager();
    }

    /// <summary>
    /// Keeps the Id, so the clone equals the original under ==; a null Id becomes "" rather than a
    /// fresh GUID.
    /// </summary>
    public AStep Clone()
    {
        AStep clone = new AStep(this);
        if (clone != null)
        {
            clone.Id = this.Id != null ? this.Id.Clone() as string : "";
        }
        return clone;
    }

    public static bool operator ==(AStep _this, AStep other)
    {
        if (_this is null)
        {
            return other is null;
        }
        else
        {
            return _this.Equals(other);
        }
    }

    public static bool operator !=(AStep _this, AStep other)
    {
        return !(_this == other);
    }

    public override bool Equals(object obj)
    {
        if (obj is null || this.GetType() != obj.GetType())
        {
            return false;
        }
        var other = obj as AStep;
        return this.Id == other.Id;
    }

    public override int GetHashCode()
    {
        return this.Id.GetHashCode();
    }
}

/// <summary>
/// Named submodule owning a cloned parameter collection; equality is by Id only.
/// </summary>
public class ASubmodule
{
    /// <summary>
    /// Id of the submodule.
    /// </summary>
    public string Id;

    /// <summary>
    /// Name of the submodule.
    /// </summary>
    public string Name;

    /// <summary>
    /// Parameters of the submodule.
    /// </summary>
    public ParameterManager ParameterManager;

    /// <summary>
    /// Default constructor.
    /// </summary>
    public ASubmodule()
    {
        this.Id = System.Guid.NewGuid().ToString("N");
        this.Name = "";
        this.ParameterManager = new ParameterManager();
    }

    /// <summary>
    /// Data constructor.
    /// </summary>
    /// <param name="name">Name of the submodule.</param>
    /// <param name="parameterManager">Control data of the submodule.</param>
    public ASubmodule(string name, ParameterManager parameterManager = null)
    {
        this.Id = System.Guid.NewGuid().ToString("N");
        this.Name = name != null ? name.Clone() as string : "";
        this.ParameterManager = parameterManager != null ? parameterManager.Clone() : new ParameterManager();
    }

    /// <summary>
    /// Copy constructor.
    /// </summary>
    /// <param name="other">Other.</param>
    public ASubmodule(ASubmodule other)
    {
        this.Id = System.Guid.NewGuid().ToString("N");
        this.Name = other.Name != null ? other.Name.Clone() as string : "";
        this.ParameterManager = other.ParameterManager != null ? other.ParameterManager.Clone() : new ParameterManager();
    }

    /// <summary>
    /// Goes through ParameterManager, which is never null after construction.
    /// </summary>
    public void AddParameter(string key, AParameter value)
    {
        this.ParameterManager.AddParameter(key, value);
    }

    /// <summary>
    /// Keeps the Id, so the clone equals the original.
    /// </summary>
    public ASubmodule Clone()
    {
        ASubmodule clone = new ASubmodule(this);
        if (clone != null)
        {
            clone.Id = this.Id != null ? this.Id.Clone() as string : "";
        }
        return clone;
    }

    public static bool operator ==(ASubmodule _this, ASubmodule other)
    {
        if (_this is null)
        {
            return other is null;
        }
        else
        {
            return _this.Equals(other);
        }
    }

    public static bool operator !=(ASubmodule _this, ASubmodule other)
    {
        return !(_this == other);
    }

    public override bool Equals(object obj)
    {
        if (obj is null || this.GetType() != obj.GetType())
        {
            return false;
        }
        var other = obj as ASubmodule;
        return this.Id == other.Id;
    }

    public override int GetHashCode()
    {
        return this.Id.GetHashCode();
    }
}
