/*
 * Wraps an ES2Prefs store opened with the given identifier, holding integer balances and boolean
 * purchase flags under string keys. Credit and debit read the stored int (0 when the key is
 * absent) and write back the sum or the difference.
 */
using PelnoNor.Utils;
using UnityEngine;

public class SecureStorage
{
    readonly ES2Prefs _prefs;

    public SecureStorage(string es2Identifier)
    {
        _prefs = new ES2Prefs(es2Identifier, ES2Prefs.EncryptionType.Obfuscation);
    }

    public void CreditBalance(string key, int amount)
    {
        var balance = _prefs.Get(key, 0);
        _prefs.Set(key, balance + amount);
    }

    public void DebitBalance(string key, int amount)
    {
        var balance = _prefs.Get(key, 0);
        _prefs.Set(key, balance - amount);
    }

    public int GetBalance(string key)
    {
        int purchased = _prefs.Get(key, 0);
        return purchased;
    }

    public void SetPurchased(string key)
    {
        _prefs.Set(key, true);
    }

    public bool HasPurchase(string key)
    {
        bool purchased = _prefs.Get(key, false);
        return purchased;
    }

    public string GetRawString(string key)
    {
        // Returns an empty string when the key is absent.
        string raw = _prefs.Get(key, string.Empty);
        return raw;
    }
}
