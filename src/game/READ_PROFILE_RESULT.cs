/*
 * Outcomes of reading a profile: success, a missing file, a missing hash, or a hash that does not
 * match.
 */
using UnityEngine;

namespace game
{
    public enum READ_PROFILE_RESULT
    {
        READ_SUCCESS,
        FILE_NOT_FOUND,
        HASH_NOT_FOUND,
        HASH_DOES_NOT_MATCH,
        NO_ERROR = READ_SUCCESS
    }
}
