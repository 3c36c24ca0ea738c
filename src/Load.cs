/*
 * Load response wrapper carrying a LoadDetail in its data field under the standard header.
 */
using Wizard;
using Cute;

public class Load : HeaderData {
    public LoadDetail data;

}
