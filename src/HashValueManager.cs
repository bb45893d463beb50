/*
 * Appends a fixed salt to the value, takes the SHA-512 of its ASCII bytes, and returns the digest
 * as uppercase hex without dashes.
 */
using System;
using System.Security.Cryptography;
using System.Text;

public static class HashValueManager
{
    private const string Salt = "YOUR_SALT";

    public static string CreateHashValue(string value)
    {
        var argument = value + Salt;

        var encryptedPassword = new SHA512Managed().ComputeHash(Encoding.ASCII.GetBytes(argument));
        return BitConverter.ToString(encryptedPassword).Replace("-", "");
    }
}
