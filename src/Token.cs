/*
 * Carries an access token and a refresh token as two public strings.
 */
using UnityEngine;

public class Token
{
    public string access_token;
    public string refresh_token;
}
