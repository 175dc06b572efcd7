/*
 * Keeps in-memory boolean flags keyed by string that last only for the running process, like
 * PlayerPrefs without saving. Callers can only set a flag to true through SetKey and test it with
 * HasKey. The stored bool is never read, so the key being present is what marks a flag. DeleteAll
 * clears every flag.
 */
using System.Collections.Generic;

public static class SessionPlayerPrefs
{
    /// <summary>
    /// Variáveis de memória serão armazenadas aqui.
    /// Essas informações de bandeiras são limpas assim que o jogo for fechado. 
    /// </summary>
    private static readonly Dictionary<string, bool> boolDic = new Dictionary<string, bool>();

    /// <summary>
    /// Seta o valor de uma bandeira de memória para este session.
    /// Será salva somente na memória. 
    /// </summary>
    /// <param name="key">Key da bandeira de memória</param>
    public static void SetKey(string key)
    {
        SetBool(key, true);
    }

    /// <summary>
    /// Armazene um valor boleano na memória da session. 
    /// </summary>
    static void SetBool(string key, bool value)
    {
        // Checking first avoids the exception Dictionary.Add throws on a duplicate key, so setting
        // the same key twice simply overwrites it.
        if (HasKey(key))
        {//Identificador já foi definido.
            boolDic[key] = value;
        }
        else
        {//Ainda não existe esse identificador para esse jogo.
            boolDic.Add(key, value);
        }
    }

    /// <summary>
    /// Determina se um identificador bandeira de memória foi carregado na memória.
    /// </summary>
    public static bool HasKey(string key)
    {
        return boolDic.ContainsKey(key);
    }

    /// <summary>
    /// Limpa memória e deleta todas as bandeiras da memória. 
    /// </summary>
    internal static void DeleteAll()
    {
        boolDic.Clear();
    }
}
