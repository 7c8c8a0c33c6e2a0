namespace ElveRix.callbacksubscriptions
{
}
