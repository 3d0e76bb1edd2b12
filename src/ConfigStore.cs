/*
 * Holds store listing and Android signing values as serialized strings. Each setter calls
 * RejectChange first, so values change only outside play mode, and GetFullStoreUrl joins two of
 * them into a store link.
 */
using UnityEngine;


public class ConfigStore : ConfigBase
{
    [SerializeField]
    protected string store_package_prefix = string.Empty;

    [SerializeField]
    protected string store_url_id = string.Empty;

    [SerializeField]
    protected string store_url_base = string.Empty;

    [SerializeField]
    protected string android_keystore_alias = string.Empty;

    [SerializeField]
    protected string android_keystore_password = string.Empty;

    [SerializeField]
    protected string android_keystore_filename = string.Empty; // field for convinience, not really needed in build

    public string Store_package_prefix { get { return store_package_prefix; } set { RejectChange(); store_package_prefix = value; } }

    public string Store_url_id { get { return store_url_id; } set { RejectChange(); store_url_id = value; } }

    public string Store_url_base { get { return store_url_base; } set { RejectChange(); store_url_base = value; } }

    public string Android_keystore_alias { get { return android_keystore_alias; } set { RejectChange(); android_keystore_alias = value; } }

    public string Android_keystore_password { get { return android_keystore_password; } set { RejectChange(); android_keystore_password = value; } }

    public string Android_keystore_filename { get { return android_keystore_filename; } set { RejectChange(); android_keystore_filename = value; } }



    public string GetFullStoreUrl()
    {
        // Plain concatenation with no separator: base "abc/" and id "123" give "abc/123", so any
        // slash must be part of one of the values. An empty id returns just the base.
        return Store_url_base + Store_url_id;
    }
}
